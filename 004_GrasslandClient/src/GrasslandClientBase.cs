/*
 * Holds the WCF channel factory that a typed client uses, configured from the endpoint name a
 * subclass supplies. The factory is rebuilt whenever a UserChangeEvent is published. Each rebuild
 * swaps the serializer on operations that declare known types, applies the ServerAddress override,
 * and copies the security guard's current user name and password into the factory credentials.
 * Channels created after a rebuild therefore carry the new login.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using Grassland.Foundation;
using Grassland.Host;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;

namespace Grassland.Client
{
    /// <summary>
    /// A base class for the implementation of IGrasslandServiceXXX, upside is the WCF client, downside is <c>GrasslandSecurityGuard</c> and <c>LocalSettingsManager</c>.
    /// This class is designed to add some flexibility to the Grassland framework for adding some additional parameters to add new methods and still reuse the channel code.
    /// You can override the endpoint name in the inherit classes to determinate which host to link.
    /// You can also provide some additional methods in inherit classes to provide the flexibility mentioned above.
    /// </summary>
    /// <typeparam name="T">The WCF contract type in the host.</typeparam>
    public abstract class GrasslandClientBase<T>
    {
        protected abstract string endPoint { get; }
        public IGrasslandSecurityGuard SecurityGuard { get; set; }
        public ILocalSettingsManager LocalSettingsManager { get; set; }
        public ChannelFactory<T> ChannelFactory;

        /// <summary>
        /// Runs once per closed type T, registering that contract before any instance of that
        /// client type exists.
        /// </summary>
        static GrasslandClientBase()
        {
            ContractTypes.Register(typeof(T));
        }

        public GrasslandClientBase(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
        {
            SecurityGuard = securityGuard;
            LocalSettingsManager = localSettingsManager;

            eventService.GetEvent<UserChangeEvent>().Subscribe(UserChanged);
            // This first UserChanged call runs inside the base constructor, so a subclass's
            // endPoint override executes before the subclass constructor body. That override must
            // not rely on state the body sets. The user argument is never read.
            UserChanged(null);
        }

        private void UserChanged(string user)
        {
            // A fresh factory is built on every user change, so the credentials set below apply to
            // channels created from now on.
            ChannelFactory = new ChannelFactory<T>(endPoint);
            // Mono's formatter drops [ServiceKnownType] types on synchronous operations: hand them on.
            foreach (var operation in ChannelFactory.Endpoint.Contract.Operations.Where(x => x.KnownTypes.Any()))
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new UnityServiceHost.KnownTypesSerializerBehavior(operation));
            }
            // Same rewrite as in the security classes: net.tcp scheme, host and port from
            // ServerAddress, path and identity from the configured endpoint.
            if (!string.IsNullOrEmpty(LocalSettingsManager.ServerAddress))
            {
                var uri = ChannelFactory.Endpoint.Address.Uri;
                var endpoint = new EndpointAddress(new Uri(@"net.tcp://" + LocalSettingsManager.ServerAddress + uri.LocalPath), ChannelFactory.Endpoint.Address.Identity);
                ChannelFactory.Endpoint.Address = endpoint;
            }
            // With GrasslandClientSecurityGuard, CurrentUser is empty before logon and after
            // logout, and Password is the one from the last successful Authenticate.
            ChannelFactory.Credentials.UserName.UserName = SecurityGuard.CurrentUser;
            ChannelFactory.Credentials.UserName.Password = SecurityGuard.Password;
        }
    }
}
