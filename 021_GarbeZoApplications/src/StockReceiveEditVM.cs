using Grassland.Applications;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Edit screen of a StockReceive; the record is loaded with its lines and saved through the base.
    /// </summary>
    public class StockReceiveEditVM : GrasslandEditVM<StockReceive>
    {
        public StockReceiveEditVM()
        {
            includes = new string[] { "StockReceiveLines" };
        }
    }
}
