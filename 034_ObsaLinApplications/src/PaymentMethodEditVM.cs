using Grassland.Applications;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    /// <summary>
    /// PaymentMethodEditVM类。
    /// </summary>
    public class PaymentMethodEditVM:GrasslandEditVM<PaymentMethod>
    {

    }
}
