namespace ObsaLin.Services
{
    using System.Security.Claims;
    using global::ObsaLin.Common;
    using global::ObsaLin.Services;
    using global::Grassland.Enterprise.Common;
    using global::Grassland.Enterprise.Domain;
    using global::Grassland.Enterprise.Domain.DTO;
    using global::Grassland.Foundation;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Customer data service. All behaviour comes from the ObsaLinService base class.
    /// </summary>
    public class CustomerService : ObsaLinService<Customer>
    {
    }
}
