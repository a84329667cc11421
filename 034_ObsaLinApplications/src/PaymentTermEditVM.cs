/*
 * Edit view model for a single PaymentTerm that adds nothing to GrasslandEditVM; its constructor
 * body is empty.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.POSDevice;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;

namespace ObsaLin.Applications
{
    public class PaymentTermEditVM : GrasslandEditVM<PaymentTerm>
    {
        public PaymentTermEditVM()
       { 

        }
    }
}
