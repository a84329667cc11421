/*
 * Applies the shared ObsaLinService behaviour to PaymentTerm entities, adding nothing of its own.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;

namespace ObsaLin.Services
{
    public class PaymentTermService : ObsaLinService<PaymentTerm>
    {
    }
}
