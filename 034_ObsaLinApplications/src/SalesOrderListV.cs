/*
 * Empty ListV subclass that the sales order search opens as its list view.
 */
using Grassland.Applications;

namespace ObsaLin.Applications
{
    public class SalesOrderListV : ListV
    {
        public SalesOrderListV()
        {
            
        }
    }
}
