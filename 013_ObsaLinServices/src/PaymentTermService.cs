using Velvolor.Enterprise.Common;
using Velvolor.Enterprise.Domain;
using Velvolor.Foundation;
using Velvolor.Foundation.DTO;
using Microsoft.Practices.Unity;

namespace ObsaLin.Services
{
    /// <summary>
    /// All standard payment term handling comes from the base service.
    /// </summary>
    public class PaymentTermService : ObsaLinService<PaymentTerm>
    {
    }
}
