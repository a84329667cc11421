/*
 * Plain list view for open documents for receipt, with nothing added to ListV.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;

namespace ObsaLin.Applications
{
    public class OpenDocumentsForReceiptListV : ListV
    {
        public OpenDocumentsForReceiptListV()
        {
        }
    }
}
