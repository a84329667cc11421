namespace Grassland.Host
{
    /// <summary>
    /// The hosted services' resource manager, registered once per server (006 ServerModule).
    /// Nothing calls a member of it.
    /// </summary>
    public interface IServiceResourceManager
    {
    }

    public class ServiceResourceManager : IServiceResourceManager
    {
    }
}
