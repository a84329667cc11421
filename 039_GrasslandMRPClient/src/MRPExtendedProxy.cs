/*
 * Gives the MRP proxies a client on the system extended service channel for calls outside the
 * standard entity service, reached through the configured endpoint named by endPoint.
 */
using Grassland.Client;
using Grassland.Foundation;
using Grassland.GrSystem.Common;
using Microsoft.Practices.Prism.Events;

namespace Grassland.MRP.Client
{
    public class MRPExtendedProxy : GrasslandClientBase<ISystemExtendedServiceChannel>
    {
        protected override string endPoint
        {
            get { return "ExtendedEndPoint"; }
        }

        public MRPExtendedProxy(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService) { }
    }
}
