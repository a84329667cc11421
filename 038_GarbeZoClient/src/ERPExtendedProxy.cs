using Velvolor.Client;
using Velvolor.Foundation;
using Velvolor.IxmeNia.Common;
using Microsoft.Practices.Prism.Events;

namespace GarbeZo.Client
{
    public class ERPExtendedProxy : VelvolorClientBase<ISystemExtendedServiceChannel>
    {
        public ERPExtendedProxy(IVelvolorSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {

        }

        /// <summary>
        /// Name of the endpoint configuration this proxy's channel factory reads; it must match a
        /// configured client endpoint for the extended channel.
        /// </summary>
        protected override string endPoint
        {
            get { return "ExtendedEndPoint"; }
        }
    }
}
