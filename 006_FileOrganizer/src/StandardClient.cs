/*
 * Typed client for the standard center service. When local settings name a server address, it
 * replaces the host of the configured net.tcp endpoint and keeps its path and identity.
 */
using Grassland.Client;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;

namespace FileOrganizer
{
    public class StandardClient<T> : GrasslandStandardClient<T, IGrasslandStandardCenterChannel> where T : GrasslandEntity, new()
    {
        public StandardClient(IGrasslandSecurityGuard securityGuard,
            ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
            if (!string.IsNullOrEmpty(localSettingsManager.ServerAddress))
            {
                var uri = ChannelFactory.Endpoint.Address.Uri;
                System.ServiceModel.EndpointAddress endpoint = new System.ServiceModel.EndpointAddress(new System.Uri("net.tcp://" + localSettingsManager.ServerAddress + uri.LocalPath), ChannelFactory.Endpoint.Address.Identity);
                this.ChannelFactory.Endpoint.Address = endpoint;
            }
        }
    }
}
