using Grassland.Foundation;
using System.ServiceModel;

namespace Grassland.Host
{
    /// <summary>
    /// The server side's authentication manager, registered once for all the hosted services.
    /// Callers name no member of it beyond IGrasslandAuthenticationManager.
    /// </summary>
    public interface IServiceAuthenticationManager
    {
    }

    /// <summary>
    /// The current user of a hosted service is the caller the current WCF call is secured for;
    /// outside a call, or on an anonymous binding, it is empty.
    /// </summary>
    public class GrasslandServiceAuthenticationManager : IGrasslandAuthenticationManager, IServiceAuthenticationManager
    {
        public string CurrentUser
        {
            get
            {
                var context = ServiceSecurityContext.Current;

                if (context == null || context.PrimaryIdentity == null)
                    return string.Empty;

                return context.PrimaryIdentity.Name;
            }
        }
    }
}
