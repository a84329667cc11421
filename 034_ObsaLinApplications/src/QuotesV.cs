/*
 * A list view that adds no behaviour of its own to ListV.
 */
using Grassland.Applications;

namespace ObsaLin.Applications
{
    public class QuotesV : ListV
    {
        public QuotesV()
        {
        }
    }
}
