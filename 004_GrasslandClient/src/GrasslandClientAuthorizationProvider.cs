/*
 * Decides whether a principal may act in a named context. It asks a remote security service over
 * WCF for all role definitions and for the user's role names, then checks each role's rights map.
 * Authorize keeps the last user name and their roles between calls and fetches them again only
 * when the name changes. A failed lookup or a blank name leaves no roles, which denies; the
 * Administrator role allows everything.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;
using System.Security.Principal;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Host;
namespace Grassland.Client
{
    public class GrasslandClientAuthorizationProvider : Microsoft.Practices.EnterpriseLibrary.Security.IAuthorizationProvider
    {
        /// <summary>
        /// One factory is shared by every call; each service request opens its own channel from it.
        /// </summary>
        private ChannelFactory<IGrasslandSecurityCenter> myChannelFactory = new ChannelFactory<IGrasslandSecurityCenter>("securityEndPoint");

        static GrasslandClientAuthorizationProvider()
        {
            ContractTypes.Register(typeof(IGrasslandSecurityCenter));
        }

        public GrasslandClientAuthorizationProvider(ILocalSettingsManager localSettings)
        {
            if (!string.IsNullOrEmpty(localSettings.ServerAddress))
            {
                var uri = myChannelFactory.Endpoint.Address.Uri;
                var endpoint = new EndpointAddress(new Uri(@"net.tcp://" + localSettings.ServerAddress + uri.LocalPath), myChannelFactory.Endpoint.Address.Identity);
                myChannelFactory.Endpoint.Address = endpoint;
            }
        }

        private List<Role> roleList { get; set; }
        private string UserName { get; set; }
        private string[] RoleNames { get; set; }
        public bool Authorize(IPrincipal principal, string context)
        {
            // This first fetch is outside the try, so a service failure here reaches the caller.
            if (roleList == null)
            {
                updateRoleList();
            }

            if (UserName != principal.Identity.Name && !string.IsNullOrEmpty(principal.Identity.Name))
            {
                try
                {
                    updateRoleList();
                    UserName = principal.Identity.Name;
                    RoleNames = getRolesForUser(UserName);
                }
                catch
                {
                    UserName = string.Empty;
                    RoleNames = new string[0];
                }
            }
            else if (string.IsNullOrEmpty(principal.Identity.Name))
            {
                UserName = string.Empty;
                RoleNames = new string[0];
            }

            if (RoleNames.Length == 0)
            {
                return false;
            }
            else if (RoleNames.Contains("Administrator"))
            {
                return true;
            }

            // Deny early when none of the user's roles appears in the fetched role list.
            if (RoleNames.Intersect(from x in roleList
                                    select x.Name).Count() == 0)
            {
                return false;
            }
            return getAuthorization(RoleNames, context);
        }

        private void updateRoleList()
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();
            // The channel is closed after its single call.
            using (client as IDisposable)
            {
                roleList = client.GetAuthorizations().ToList();
            }
        }
        private string[] getRolesForUser(string username)
        {
            IGrasslandSecurityCenter client = myChannelFactory.CreateChannel();
            string[] roleNames;

            using (client as IDisposable)
            {

                roleNames = client.GetRoles(username).ToArray();
            }
            return roleNames;
        }
        private bool getAuthorization(string[] roleNames, string context)
        {

            foreach (string roleName in roleNames)
            {
                // SingleOrDefault throws if two roles share this name.
                Role role = roleList.SingleOrDefault(x => x.Name == roleName);

                if (role != null)
                {
                    RoleAuthorization authorization = role.Authorization;
                    if (authorization == null)
                    {
                        continue;
                    }

                    // A context that is missing from the rights map counts as denied. The first
                    // role that grants the context wins.
                    if (authorization.Rights.ContainsKey(context) && authorization.Rights[context])
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
