using Grassland.Host;

namespace Grassland.Proxy
{
    /// <summary>
    /// The standard center: the same WCF contract as IGrasslandCenter, which a standard service
    /// (006 GrasslandStandardService) serves.
    /// </summary>
    public interface IGrasslandStandardCenter : IGrasslandCenter
    {
    }
}
