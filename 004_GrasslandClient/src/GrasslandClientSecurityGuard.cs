/*
 * Keeps the client's logged-on principal and forwards account operations to the security service,
 * opening one channel per call. Authenticate checks the credentials, stores the password and
 * builds a GenericPrincipal with the server's roles, then raises UserChanged before UserLogOn.
 * Logout installs an anonymous principal and raises UserChanged before UserLogOff. Authorized
 * hands the stored principal to the injected authorization provider, and CurrentUser and Password
 * are what GrasslandClientBase copies into its channel credentials.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.ServiceModel;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Host;
using Microsoft.Practices.EnterpriseLibrary.Security;
using Microsoft.Practices.Unity;

namespace Grassland.Client
{
    public class GrasslandClientSecurityGuard : IGrasslandSecurityGuard, IGrasslandAuthenticationManager
    {
        /// <summary>
        /// Shared by every method here. Its address is set only in the constructor, so every
        /// channel targets the same server.
        /// </summary>
        private ChannelFactory<IGrasslandSecurityCenter> myChannelFactory = new ChannelFactory<IGrasslandSecurityCenter>("securityEndPoint");

        static GrasslandClientSecurityGuard()
        {
            ContractTypes.Register(typeof(IGrasslandSecurityCenter));
        }

        public GrasslandClientSecurityGuard(ILocalSettingsManager localSettings)
        {
            if (!string.IsNullOrEmpty(localSettings.ServerAddress))
            {
                var uri = myChannelFactory.Endpoint.Address.Uri;
                var endpoint = new EndpointAddress(new Uri(@"net.tcp://" + localSettings.ServerAddress + uri.LocalPath), myChannelFactory.Endpoint.Address.Identity);
                myChannelFactory.Endpoint.Address = endpoint;
            }

        }
        [Dependency]
        public UnityContainer Container { get; set; }

        public IPrincipal UserPrincipal
        {
            get
            {
                return userPrincipal;
            }
            set
            {
                userPrincipal = value;
            }
        }
        private IPrincipal userPrincipal;

        /// <summary>
        /// Filled by Unity property injection after construction, so Authorized relies on an
        /// instance built through the container.
        /// </summary>
        [Dependency]
        public Microsoft.Practices.EnterpriseLibrary.Security.IAuthorizationProvider AuthorizationProvider { get; set; }

        /// <summary>
        /// Returns false when there is no principal, and turns an InvalidOperationException from
        /// the provider into false; other exceptions reach the caller. With
        /// GrasslandClientAuthorizationProvider, this covers the SingleOrDefault failure on
        /// duplicate role names.
        /// </summary>
        public bool Authorized(string rule)
        {
            bool authorized = false;

            if (UserPrincipal == null)
            {
                return false;
            }

            try
            {
                authorized = AuthorizationProvider.Authorize(UserPrincipal, rule);
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return authorized;
        }

        /// <summary>
        /// Only checks the credentials: no password, principal or event is touched. The using block
        /// disposes the channel whether the call returns or throws.
        /// </summary>
        public bool ValidateUser(string username, string password)
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();
            bool validated;
            using (client as IDisposable)
            {
                validated = client.Authenticate(username, password);
            }
            return validated;
        }

        /// <summary>
        /// email defaults to null and is passed on unchanged. The result is whatever the service
        /// reports.
        /// </summary>
        public bool CreateUser(string username, string password, string email = null)
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();
            bool result;
            using (client as IDisposable)
            {
                result = client.CreateUser(username, password, email);
            }
            return result;
        }

        public void ChangePassword(string username, string oldPassword, string newPassword)
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();

            using (client as IDisposable)
            {
                client.ChangePassword(username, oldPassword, newPassword);
            }
        }

        public void AddUserToRole(string username, string[] roles)
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();
            using (client as IDisposable)
            {
                client.AddUserToRole(username, roles);
            }
        }

        public void ResetPassword(string username)
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();
            using (client as IDisposable)
            {
                client.ResetPassword(username);
            }
        }

        public void UnblockUser(string username)
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();
            using (client as IDisposable)
            {
                client.UnblockUser(username);
            }
        }

        public string[] GetRoles(string username)
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();
            using (client as IDisposable)
            {
                // The roles are read before the using block disposes the channel.
                return client.GetRoles(username);
            }
        }

        public string Password { get; set; }
        public bool Authenticate(string username, string password)
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();
            using (client as IDisposable)
            {
                // When the service rejects the credentials, this returns false with the stored
                // password and principal left unchanged.
                if (!client.Authenticate(username, password))
                {
                    return false;
                }

                // Password and UserPrincipal are set before the events fire, so handlers see the
                // new CurrentUser and Password.
                Password = password;
                IIdentity identity = new GenericIdentity(username);
                // The roles come from a second call on the same channel, made only after
                // authentication succeeded.
                string[] roles = client.GetRoles(identity.Name);

                UserPrincipal = new GenericPrincipal(identity, roles);
                OnUserChanged();
                OnUserLogOn();
                return true;

            }
        }

        public void Logout()
        {
            // The empty name makes CurrentUser return an empty string, and
            // GrasslandClientAuthorizationProvider then denies every rule.
            UserPrincipal = new GenericPrincipal(new GenericIdentity("", ""), new string[] { string.Empty });
            OnUserChanged();
            OnUserLogOff();
        }
        public event Action UserChanged;

        protected virtual void OnUserChanged()
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot lead to a null invocation.
            var action = UserChanged;
            if (action != null)
            {
                action();
            }
        }

        public event Action UserLogOff;

        protected virtual void OnUserLogOff()
        {
            var action = UserLogOff;
            if (action != null)
            {
                action();
            }
        }

        public event Action UserLogOn;

        protected virtual void OnUserLogOn()
        {
            var action = UserLogOn;
            if (action != null)
            {
                action();
            }
        }

        public string CurrentUser
        {
            get
            {
                // Empty before the first successful Authenticate. After Logout, the anonymous
                // identity also yields an empty name.
                if (UserPrincipal == null)
                    return string.Empty;

                return UserPrincipal.Identity.Name;
            }
        }
    }
}
