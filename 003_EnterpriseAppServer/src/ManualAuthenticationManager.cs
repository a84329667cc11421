/*
 * Holds the current user name in a plain settable property; UnityResolver registers one instance
 * per dependency scope.
 */
using Grassland.Foundation;

namespace Enterprise.AppServer
{
    public class ManualAuthenticationManager : IGrasslandAuthenticationManager
    {
        public string CurrentUser
        {
            get;
            set;
        }
    }
}
