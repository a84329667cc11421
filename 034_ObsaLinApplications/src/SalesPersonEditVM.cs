/*
 * Edits a single SalesPerson entirely through GrasslandEditVM, adding nothing of its own.
 */
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public class SalesPersonEditVM : GrasslandEditVM<SalesPerson>
    {
        public SalesPersonEditVM()
            : base()
        {
        }
    }
}
