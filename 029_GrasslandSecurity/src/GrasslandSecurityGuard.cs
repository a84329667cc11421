/*
 * Keeps the current user's principal and drives sign-in, sign-out and rule checks over ASP.NET
 * Membership and Roles plus an Enterprise Library authorization provider. Authenticate and Logout
 * are the only methods here that replace UserPrincipal. Each then raises UserChanged, followed by
 * UserLogOn or UserLogOff, so handlers always see the new principal. Authorized and CurrentUser
 * read that shared principal, and Authorized relies on Unity having injected
 * AuthorizationProvider. The other account methods pass straight through to Membership or Roles
 * and keep no state. In no-authentication mode the principal comes from the process's Windows
 * identity instead of Membership.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web.Security;
using Grassland.Foundation;
using Microsoft.Practices.EnterpriseLibrary.Security;
using Microsoft.Practices.Unity;

namespace Grassland.Security
{
    /// <summary>
    /// Guard to perform security functionalities
    /// </summary>
    public class GrasslandSecurityGuard : IGrasslandAuthenticationManager, IGrasslandSecurityGuard
    {
        /// <summary>
        /// Authorization provider
        /// </summary>
        [Dependency]
        public IAuthorizationProvider AuthorizationProvider { get; set; }

        /// <summary>
        /// Create authorization provider task
        /// </summary>
        private Task createAuthorizationProvider;

        /// <summary>
        /// Initializes a new instance of <see cref="GrasslandSecurityGuard"/>
        /// </summary>
        /// <param name="localSettingsManager">LocalSettingsManager</param>
        public GrasslandSecurityGuard(ILocalSettingsManager localSettingsManager)
        {
            // A null settings manager, as the parameterless constructor passes, leaves
            // NoAuthentication false, so every sign-in goes through Membership.
            if (localSettingsManager != null)
            {
                if (localSettingsManager.NoAuthentication)
                {
                    // This signs in the Windows identity while the object is still being
                    // constructed. No handler can be attached yet, so the UserChanged and
                    // UserLogOn raised here reach nobody.
                    this.SetNoAuthentication(true);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="GrasslandSecurityGuard"/> class
        /// </summary>
        public GrasslandSecurityGuard()
            : this(null)
        {
        }

        /// <summary>
        /// Set no authentication needed
        /// </summary>
        /// <param name="requireNoAuthentication">Whether require noauthentication or not</param>
        public void SetNoAuthentication(bool requireNoAuthentication)
        {
            // The flag must be set before Authenticate runs, because Authenticate branches on it.
            // Passing false only clears the flag and leaves the current principal in place.
            this.NoAuthentication = requireNoAuthentication;
            if (this.NoAuthentication)
            {
                // The empty credentials are never read on this path. Authenticate builds the
                // principal from the current Windows identity.
                this.Authenticate(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is no authentication needed
        /// This is very unsafe
        /// </summary>
        public bool NoAuthentication { get; set; }

        /// <summary>
        /// Gets or sets the password for current session
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Create new user
        /// </summary>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        /// <param name="email">email</param>
        /// <returns>authentication result</returns>
        public bool CreateUser(string username, string password, string email = null)
        {
            try
            {
                // A null or empty email selects the two-argument overload, so no email is stored.
                if (string.IsNullOrEmpty(email))
                {
                    Membership.CreateUser(username, password);
                }
                else
                {
                    Membership.CreateUser(username, password, email);
                }
            }
            catch
            {
                // Any exception from the Membership provider, such as a duplicate user name or a
                // rejected password, becomes a bare false and its cause is lost.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Authenticating application user
        /// </summary>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        /// <returns>authentication result</returns>
        public bool Authenticate(string username, string password)
        {
            // On the no-authentication path this stays false, so the method returns false even
            // though a principal was installed and both events were raised.
            bool result = false;

            IPrincipal principal;
            if (this.NoAuthentication)
            {
                // not really authenticated
                var identity = WindowsIdentity.GetCurrent();
                // This principal carries the process's Windows group memberships, not Membership
                // roles, so the authorization provider checks rules against those groups.
                principal = new WindowsPrincipal(identity);
            }
            else
            {
                result = Membership.ValidateUser(username, password);
                if (!result)
                {
                    // The method returns before any state changes, so a failed attempt keeps the
                    // previous principal and Password and raises no events.
                    return false;
                }

                this.Password = password;

                var validIdentity = new GenericIdentity(username);
                // Roles are read once, at sign-in. Role changes made later through AddUserToRole
                // are not seen by UserPrincipal until the next Authenticate.
                string[] roles = System.Web.Security.Roles.GetRolesForUser(validIdentity.Name);
                principal = new GenericPrincipal(validIdentity, roles);
            }
            
            // The principal is assigned before the events, so handlers that read CurrentUser or
            // call Authorized see the new user.
            this.UserPrincipal = principal;
            this.OnUserChanged();
            this.OnUserLogOn();

            return result;
        }

        /// <summary>
        /// Authentication change password for user
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="oldPassword">Old password</param>
        /// <param name="newPassword">New password</param>
        public void ChangePassword(string username, string oldPassword, string newPassword)
        {
            var user = Membership.GetUser(username);
            // A false return, for a wrong old password or a new password the provider rejects,
            // becomes an exception. Callers must catch it instead of testing a result.
            if (!user.ChangePassword(oldPassword, newPassword))
            {
                throw new MembershipPasswordException("The password of " + username + " was not changed.");
            }
        }

        /// <summary>
        /// Reset password for user
        /// </summary>
        /// <param name="username">Username</param>
        public void ResetPassword(string username)
        {
            var user = Membership.GetUser(username);
            user.ResetPassword();
        }

        /// <summary>
        /// Unlock user
        /// </summary>
        /// <param name="username">Username</param>
        public void UnblockUser(string username)
        {
            var user = Membership.GetUser(username);
            user.UnlockUser();
        }

        /// <summary>
        /// Validate user with username and password
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <returns>Validate result</returns>
        public bool ValidateUser(string username, string password)
        {
            // This only checks the credentials. Unlike Authenticate, it does not touch
            // UserPrincipal or Password and raises no events.
            return Membership.ValidateUser(username, password);
        }

        /// <summary>
        /// Add user to role
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="roles">Role names</param>
        public void AddUserToRole(string username, string[] roles)
        {
            // The method replaces the user's role set with exactly the given roles. Example:
            // current {A, B} and roles {B, C} give intersection {B}, so A is removed and C is
            // added, leaving {B, C}. Except yields distinct values, so a duplicate name in roles
            // is added only once.
            string[] allUserRoles = System.Web.Security.Roles.GetRolesForUser(username);
            var targetToRemove = allUserRoles.Except(allUserRoles.Intersect(roles));
            var targetToAdd = roles.Except(allUserRoles.Intersect(roles));

            // Both calls are skipped when their set is empty, so the Roles API is never handed an
            // empty array.
            if (targetToRemove.Count() > 0)
            {
                System.Web.Security.Roles.RemoveUserFromRoles(username, targetToRemove.ToArray());
            }

            if (targetToAdd.Count() > 0)
            {
                System.Web.Security.Roles.AddUserToRoles(username, targetToAdd.ToArray());
            }
        }

        /// <summary>
        /// Application logout
        /// </summary>
        public void Logout()
        {
            // Sign-out installs an anonymous principal with an empty name and one empty role
            // rather than null. As a result CurrentUser returns an empty string, and Authorized
            // still reaches the provider instead of returning false early.
            this.UserPrincipal = new GenericPrincipal(new GenericIdentity(string.Empty, string.Empty), new string[] { string.Empty });
            this.OnUserChanged();
            this.OnUserLogOff();
        }

        /// <summary>
        /// Is authorized or not
        /// </summary>
        /// <param name="rule">Name of the rule</param>
        /// <returns>True if authorized</returns>
        public bool Authorized(string rule)
        {
            var result = false;

            // UserPrincipal is null only before the first Authenticate or Logout, or if a caller
            // assigns null.
            if (this.UserPrincipal == null)
            {
                return false;
            }

            try
            {
                // Only InvalidOperationException from the provider is mapped to false. Any other
                // exception propagates to the caller.
                result = this.AuthorizationProvider.Authorize(this.UserPrincipal, rule);
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// Gets current user's username
        /// </summary>
        public string CurrentUser
        {
            get
            {
                if (this.UserPrincipal == null)
                {
                    return string.Empty;
                }

                // A Windows principal reports its name as given by Windows, while Logout leaves an
                // empty name here.
                return this.UserPrincipal.Identity.Name;
            }
        }

        /// <summary>
        /// Gets or sets current user principal
        /// </summary>
        public IPrincipal UserPrincipal { get; set; }

        /// <summary>
        /// User changed event
        /// </summary>
        public event Action UserChanged;

        /// <summary>
        /// On <see cref="UserChanged"/> event handler
        /// </summary>
        protected virtual void OnUserChanged()
        {
            // An event with no subscribers is null, and invoking it directly would throw, so the
            // call is skipped.
            if (this.UserChanged == null)
            {
                return;
            }

            this.UserChanged();
        }

        /// <summary>
        /// User log off event
        /// </summary>
        public event Action UserLogOff;

        /// <summary>
        /// On user log off handler
        /// </summary>
        protected virtual void OnUserLogOff()
        {
            if (this.UserLogOff == null)
            {
                return;
            }

            // Logout raises this after UserChanged, so handlers here already see the anonymous
            // principal.
            this.UserLogOff();
        }

        /// <summary>
        /// User log on event
        /// </summary>
        public event Action UserLogOn;

        /// <summary>
        /// On user log on event handler
        /// </summary>
        protected virtual void OnUserLogOn()
        {
            if (this.UserLogOn == null)
            {
                return;
            }

            // Authenticate raises this after UserChanged, once the new principal is in place.
            this.UserLogOn();
        }

        /// <summary>
        /// Get roles in current model for user
        /// </summary>
        /// <param name="username">username</param>
        /// <returns>roles name array</returns>
        public string[] GetRoles(string username)
        {
            // This queries the role store directly, so unlike the roles held in UserPrincipal it
            // reflects changes made after sign-in.
            return System.Web.Security.Roles.GetRolesForUser(username);
        }
    }
}
