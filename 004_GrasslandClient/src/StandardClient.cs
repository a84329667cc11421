/*
 * Closes GrasslandStandardClient over the plain IGrasslandCenter contract, so an entity client
 * needs only the entity type.
 */
using System;
using Grassland.Foundation;
using Grassland.Host;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;

namespace Grassland.Client
{
    /// <summary>
    /// An standard client implementation for PubSub framework.
    /// There is no any difference with GrasslandStandardClient.
    /// </summary>
    public class StandardClient<T> : GrasslandStandardClient<T, IGrasslandCenter>
        where T : GrasslandEntity, new()
    {
        /// <summary>
        /// Rewrites the factory address from ServerAddress after both base constructors have run,
        /// taking the path and identity from the current endpoint. A later UserChangeEvent replaces
        /// the factory, and the base class then applies the same rewrite.
        /// </summary>
        public StandardClient(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
            if (!string.IsNullOrEmpty(localSettingsManager.ServerAddress))
            {
                var uri = ChannelFactory.Endpoint.Address.Uri;
                var endpoint = new System.ServiceModel.EndpointAddress(new Uri(@"net.tcp://" + localSettingsManager.ServerAddress + uri.LocalPath), ChannelFactory.Endpoint.Address.Identity);
                ChannelFactory.Endpoint.Address = endpoint;
            }
        }
    }
}
