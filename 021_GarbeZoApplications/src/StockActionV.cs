using Grassland.Applications;
using Grassland.Declarative;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Ribbon tab of a stock record; its buttons come from StockActionVM.
    /// </summary>
    [RibbonContextual("Stock", "DarkCyan")]
    public class StockActionV : ActionV
    {
    }
}
