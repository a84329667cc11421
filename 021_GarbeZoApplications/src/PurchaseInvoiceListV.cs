/*
 * Purchase invoice list view whose type serves as a navigation target.
 */
using Grassland.Applications;

namespace GarbeZo.Applications
{
    public class PurchaseInvoiceListV : ListV
    {
        public PurchaseInvoiceListV()
        {
        }
    }
}
