/*
 * Talks to a remote server over net.tcp. It redirects configured WCF endpoints to a given server
 * address, authenticates against the security center, and hands out service clients carrying
 * stored credentials. Login must succeed before RetrieveClient, because only a successful
 * Authenticate stores the user name and password those clients use.
 */
using Grassland.Client;
using Grassland.Foundation;
using Grassland.Host;
using Grassland.Security;
using Microsoft.Practices.Unity;
using System;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

namespace FileOrganizer
{
    public class RemoteServerProxy
    {
        private String username;
        private String password;
        private String serverAddress;

        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Built from the securityEndPoint client configuration. The constructor rewrites its
        /// address before any channel is created.
        /// </summary>
        private ChannelFactory<IGrasslandSecurityCenter> myChannelFactory = new ChannelFactory<IGrasslandSecurityCenter>("securityEndPoint");

        public RemoteServerProxy(String serverAddress)
        {
            this.serverAddress = serverAddress;

            Uri request = myChannelFactory.Endpoint.Address.Uri;
            var myAddress = new EndpointAddress(new Uri("net.tcp://" + serverAddress + request.LocalPath), myChannelFactory.Endpoint.Address.Identity);
            myChannelFactory.Endpoint.Address = myAddress;
        }

        public void Login(String userName, String password)
        {
            var proxy = myChannelFactory.CreateChannel();
            using (proxy as IDisposable)
            {
                var result = proxy.Authenticate(userName, password);

                // A false result leaves any earlier credentials in place and raises nothing.
                if (result)
                {
                    this.username = userName;
                    this.password = password;
                }
            }
        }

        public void ChangePassword(String oldPassword, string newPassword)
        {
            var proxy = myChannelFactory.CreateChannel();
            using (proxy as IDisposable)
            {
                proxy.ChangePassword(username, oldPassword, newPassword);
                // Updated only if the remote call returns without throwing, so clients retrieved
                // later use the new password.
                password = newPassword;
            }
        }

        public StandardClient<T> RetrieveClient<T>() where T : GrasslandEntity, new()
        {
            var type = typeof(StandardClient<>);
            var generic_type = type.MakeGenericType(typeof(T));
            // The closed StandardClient<T> type is resolved from the container. Credentials are
            // written to its channel factory and are null before a successful Login.
            var proxy = (StandardClient<T>)Container.Resolve(generic_type);
            proxy.ChannelFactory.Credentials.UserName.UserName = username;
            proxy.ChannelFactory.Credentials.UserName.Password = password;

            Uri request = proxy.ChannelFactory.Endpoint.Address.Uri;
            var myAddress = new EndpointAddress(new Uri("net.tcp://" + serverAddress + request.LocalPath), proxy.ChannelFactory.Endpoint.Address.Identity);
            proxy.ChannelFactory.Endpoint.Address = myAddress;
            return proxy;
        }

        public IGrasslandStreamService RetrieveStreamProxy()
        {
            // Unlike RetrieveClient, no credentials are set here; only the address is redirected.
            var proxy = Container.Resolve<StreamProxy>();

            Uri request = proxy.ChannelFactory.Endpoint.Address.Uri;
            var myAddress = new EndpointAddress(new Uri("net.tcp://" + serverAddress + request.LocalPath), proxy.ChannelFactory.Endpoint.Address.Identity);
            proxy.ChannelFactory.Endpoint.Address = myAddress;

            return proxy;
        }
    }
}
