/*
 * Exposes a LastTransaction property that builds a new SummaryVSample object each time it is read.
 */
using Grassland.Enterprise.Applications;

namespace ObsaLin.Applications
{
    public class LastTransactionVSample
    {
        public object LastTransaction
        {
            get
            {
                return new SummaryVSample();
            }
        }
    }
}
