/*
 * A list view for stock serials that adds nothing to the base ListV.
 */
using Grassland.Applications;

namespace GarbeZo.Applications
{
    public class StockSerialListV : ListV
    {
        public StockSerialListV()
        {
        }
    }
}
