using System;
using Grassland.Foundation;
using Grassland.Host;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace Grassland.Client
{
    /// <summary>
    /// A base class for implementation of the WCF proxy of IGrasslandCenter<TEntity>, the client side of the standard PubSub framework, it will bind the service automatically, and implementation all the basic methods.
    /// Inherit this class if you want to implementation a simple standard business entity service.
    /// </summary>
    public class GrasslandStandardClient<TEntity, TChannel> : GrasslandClientBase<TChannel>,
        IServiceBase<TEntity>, ICollectionService<TEntity>, IDeleteService<TEntity>
        where TEntity : GrasslandEntity, new()
        where TChannel : IGrasslandCenter
    {

        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        protected override string endPoint
        {
            get { return "grasslandEndpoint"; }
        }

        public GrasslandStandardClient(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
            if (!string.IsNullOrEmpty(localSettingsManager.ServerAddress))
            {
                var uri = ChannelFactory.Endpoint.Address.Uri;
                var endpoint = new System.ServiceModel.EndpointAddress(new Uri(@"net.tcp://" + localSettingsManager.ServerAddress + uri.LocalPath), ChannelFactory.Endpoint.Address.Identity);
                ChannelFactory.Endpoint.Address = endpoint;
            }
        }

        private string assemblyQualifiedName = typeof(TEntity).AssemblyQualifiedName;

    }
}
