using Grassland.Applications;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Edit screen of a StockTransfer; the record is loaded with its lines and saved through the base.
    /// </summary>
    public class StockTransferEditVM : GrasslandEditVM<StockTransfer>
    {
        public StockTransferEditVM()
        {
            includes = new string[] { "StockTransferLines" };
        }
    }
}
