/*
 * A view that relies entirely on ListV and adds no behaviour of its own.
 */
using Grassland.Applications;

namespace ObsaLin.Applications
{
    public class TaxTablesV : ListV
    {
        public TaxTablesV()
        {

        }
    }
}
