/*
 * Builds the client for the extended system service by reusing the common client base, which is
 * given the security guard, local settings and event aggregator, and pointing it at the endpoint
 * configuration named by endPoint.
 */
using Grassland.Client;
using Grassland.Foundation;
using Grassland.GrSystem.Common;
using Microsoft.Practices.Prism.Events;

namespace GarbeZo.Client
{
    public class ERPExtendedProxy : GrasslandClientBase<ISystemExtendedServiceChannel>
    {
        public ERPExtendedProxy(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {

        }

        protected override string endPoint
        {
            get { return "ExtendedEndPoint"; }
        }
    }
}
