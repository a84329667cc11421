/*
 * Adds to the standard MRP client an extended proxy that Unity fills by property injection after
 * construction, so derived entity proxies can reach the extended service's extra operations.
 */
using Grassland.Client;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace Grassland.MRP.Client
{
    public class MRPProxy<T> : StandardMRPClient<T> where T : GrasslandEntity, new()
    {
        public MRPProxy(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService) : base(securityGuard, localSettingsManager, eventService) { }

        [Dependency]
        public MRPExtendedProxy ExtendedProxy
        {
            set;
            get;
        }

    }
}
