using System.ServiceModel;
using Grassland.Proxy;

namespace Grassland.Client
{
    /// <summary>
    /// The client channel of the standard center, for GrasslandStandardClient.
    /// </summary>
    public interface IGrasslandStandardCenterChannel : IGrasslandStandardCenter, IClientChannel
    {
    }
}
