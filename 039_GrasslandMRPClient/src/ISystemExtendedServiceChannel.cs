using System.ServiceModel;
using Grassland.Host;

namespace Grassland.GrSystem.Common
{
    /// <summary>
    /// The client channel of the system's extended services ("ExtendedEndPoint", served by
    /// Grassland.Host's SystemExtendedService): the extra workflow operations of the MRP (this part's
    /// proxies call them directly) and of the ERP (038's proxies cast the channel to them).
    /// </summary>
    [ServiceContract]
    public interface ISystemExtendedServiceChannel : IClientChannel, ISystemExtendedService
    {
    }
}
