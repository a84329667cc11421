using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Grassland.Host
{
    /// <summary>
    /// A ServiceHost whose service instances are resolved from Container, so their [Dependency]
    /// members are filled. Container must be set before Open.
    /// </summary>
    public class UnityServiceHost : ServiceHost
    {
        public UnityServiceHost(Type serviceType, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses)
        {
        }

        public IUnityContainer Container { get; set; }

        protected override void OnOpening()
        {
            if (this.Description.Behaviors.Find<UnityServiceBehavior>() == null)
                this.Description.Behaviors.Add(new UnityServiceBehavior(this));

            // Mono drops the listenUri of a configured endpoint: it is taken from the configuration here.
            var service = ((ServicesSection)ConfigurationManager.GetSection("system.serviceModel/services")).Services[this.Description.ServiceType.FullName];
            foreach (var element in service == null ? new ServiceEndpointElement[0] : service.Endpoints.Cast<ServiceEndpointElement>().Where(x => x.ListenUri != null))
                foreach (var endpoint in this.Description.Endpoints.Where(x => x.Address.Uri == element.Address))
                    endpoint.ListenUri = element.ListenUri;

            foreach (var operation in this.Description.Endpoints.SelectMany(x => x.Contract.Operations))
            {
                if (operation.Behaviors.Find<KnownTypesSerializerBehavior>() == null)
                {
                    operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                    operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation));
                }
            }

            base.OnOpening();
        }

        /// <summary>
        /// An endpoint that listens (listenUri) on another port than its address names is reached at
        /// its address through SharedPort.
        /// </summary>
        protected override void OnOpened()
        {
            base.OnOpened();
            foreach (var endpoint in this.sharingPort())
                SharedPort.Add(endpoint.Address.Uri, endpoint.ListenUri);
            foreach (var dispatcher in this.ChannelDispatchers)
                keepNoAcceptedChannels(dispatcher.Listener);
        }

        /// <summary>
        /// Mono's net.tcp listener lists the channels it accepted until they have closed, and reads
        /// the remote address of each as it accepts the next connection: a channel whose connection
        /// has just been closed or aborted makes that throw, and the new connection is lost with its
        /// caller waiting. The list is kept empty here (in a listener that wraps the transport's too);
        /// each channel's own receive loop closes it.
        /// </summary>
        private static void keepNoAcceptedChannels(IChannelListener listener)
        {
            var fields = listener.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            var accepted = fields.FirstOrDefault(x => x.Name == "accepted_channels");
            if (accepted != null)
                accepted.SetValue(listener, Activator.CreateInstance(typeof(Unlisted<>).MakeGenericType(accepted.FieldType.GetGenericArguments())));
            foreach (var inner in fields.Select(x => x.GetValue(listener)).OfType<IChannelListener>())
                keepNoAcceptedChannels(inner);
        }

        private class Unlisted<T> : SynchronizedCollection<T>
        {
            protected override void InsertItem(int index, T item)
            {
            }
        }

        protected override void OnClosed()
        {
            foreach (var endpoint in this.sharingPort())
                SharedPort.Remove(endpoint.Address.Uri);
            base.OnClosed();
        }

        private IEnumerable<ServiceEndpoint> sharingPort()
        {
            return this.Description.Endpoints.Where(x => x.ListenUri.Port != x.Address.Uri.Port).ToList();
        }

        /// <summary>
        /// Hands the operation's known types ([ServiceKnownType]) to its serializers: Mono's
        /// formatter drops them on synchronous operations.
        /// </summary>
        public class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
        {
            private readonly OperationDescription operation;

            public KnownTypesSerializerBehavior(OperationDescription operation)
                : base(operation)
            {
                this.operation = operation;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, this.withOperationKnownTypes(knownTypes));
            }

            public override XmlObjectSerializer CreateSerializer(Type type, System.Xml.XmlDictionaryString name, System.Xml.XmlDictionaryString ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, this.withOperationKnownTypes(knownTypes));
            }

            private IList<Type> withOperationKnownTypes(IList<Type> knownTypes)
            {
                return (knownTypes ?? new List<Type>()).Concat(this.operation.KnownTypes).Distinct().ToList();
            }
        }

        private class UnityServiceBehavior : IServiceBehavior
        {
            private readonly UnityServiceHost host;

            public UnityServiceBehavior(UnityServiceHost host)
            {
                this.host = host;
            }

            public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
                var provider = new UnityInstanceProvider(this.host, serviceDescription.ServiceType);

                foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
                {
                    foreach (EndpointDispatcher endpoint in channelDispatcher.Endpoints)
                    {
                        endpoint.DispatchRuntime.InstanceProvider = provider;
                    }
                }
            }

            public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }
        }

        private class UnityInstanceProvider : IInstanceProvider
        {
            private readonly UnityServiceHost host;
            private readonly Type serviceType;

            public UnityInstanceProvider(UnityServiceHost host, Type serviceType)
            {
                this.host = host;
                this.serviceType = serviceType;
            }

            public object GetInstance(InstanceContext instanceContext)
            {
                return this.host.Container.Resolve(this.serviceType);
            }

            public object GetInstance(InstanceContext instanceContext, System.ServiceModel.Channels.Message message)
            {
                return this.GetInstance(instanceContext);
            }

            public void ReleaseInstance(InstanceContext instanceContext, object instance)
            {
            }
        }
    }
}
