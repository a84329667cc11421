/*
 * Binds the generic standard client to the standard center channel for MRP entities, passing the
 * security guard, settings and event services unchanged to the base.
 */
using Grassland.Client;
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;

namespace Grassland.MRP.Client
{
    public class StandardMRPClient<T> : GrasslandStandardClient<T, IGrasslandStandardCenterChannel> where T : GrasslandEntity, new()
    {
        public StandardMRPClient(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService) : base(securityGuard, localSettingsManager, eventService) { }
    }
}
