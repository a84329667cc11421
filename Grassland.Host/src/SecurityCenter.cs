/*
 * Exposes user administration as service calls, each forwarded unchanged to the property-injected
 * security guard. Only GetAuthorizations goes elsewhere, reading roles through the container's
 * IServiceBase<Role>. Both dependencies must be set before a call.
 */
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;

namespace Grassland.Host
{
    /// <summary>
    /// Serves IGrasslandSecurityCenter over the server's security guard.
    /// </summary>
    public class SecurityCenter : IGrasslandSecurityCenter
    {
        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Only checks the credentials: the guard's own signed-in user (the server's) stays.
        /// </summary>
        public bool Authenticate(string username, string password)
        {
            return this.SecurityGuard.ValidateUser(username, password);
        }

        public bool CreateUser(string username, string password, string email)
        {
            return this.SecurityGuard.CreateUser(username, password, email);
        }

        public void ChangePassword(string username, string oldPassword, string newPassword)
        {
            this.SecurityGuard.ChangePassword(username, oldPassword, newPassword);
        }

        public void AddUserToRole(string username, string[] roles)
        {
            this.SecurityGuard.AddUserToRole(username, roles);
        }

        public void ResetPassword(string username)
        {
            this.SecurityGuard.ResetPassword(username);
        }

        public void UnblockUser(string username)
        {
            this.SecurityGuard.UnblockUser(username);
        }

        public string[] GetRoles(string username)
        {
            return this.SecurityGuard.GetRoles(username);
        }

        public List<Role> GetAuthorizations()
        {
            // The service is resolved on every call. The query passed is null and Authorization is
            // the only include requested; ToList copies what the service returns into a new list.
            return this.Container.Resolve<IServiceBase<Role>>().GetCollection(null, new[] { "Authorization" }).ToList();
        }
    }
}
