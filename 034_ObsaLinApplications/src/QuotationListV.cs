/*
 * Plain list view for quotations that adds nothing to ListV.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;

namespace ObsaLin.Applications
{
    public class QuotationListV : ListV
    {
        public QuotationListV()
        {
        }
    }
}
