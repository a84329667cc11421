/*
 * Stores and reads role membership through the security context that
 * GrasslandMembershipProvider.Open gives, always filtered to the configured application name, so
 * users and roles of another application in the same store are never touched. Initialize must run
 * first, since it sets ApplicationName and every query reads it. Each public method opens its own
 * context and disposes it before returning. Writes end in one SaveChanges, so a call either saves
 * all its changes or, when it throws first, saves none.
 */
using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data.Entity;
using System.Linq;
using System.Web.Security;
using Grassland.Domain;

namespace Grassland.Security
{
    /// <summary>
    /// Roles of a standalone or server install, kept in the roles of <see cref="SecurityContext"/>
    /// (GrasslandConnection) under the configured application (setting applicationName).
    /// </summary>
    public class GrasslandRoleProvider : RoleProvider
    {
        /// <summary>
        /// Reads the provider's settings
        /// </summary>
        /// <param name="name">Provider name</param>
        /// <param name="config">Settings of the provider's configuration entry</param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // The base call comes first because it rejects a null config, so the lookup below can
            // index it; a missing name falls back to the provider's own default.
            base.Initialize(name ?? "GrasslandRoleProvider", config);
            this.ApplicationName = config["applicationName"] ?? "Grassland";
        }

        public override string ApplicationName { get; set; }

        public override string[] GetRolesForUser(string username)
        {
            // Read into a local once, so the query compares against a plain value; an unknown
            // user, or a user of another application, yields an empty array.
            var applicationName = this.ApplicationName;
            using (var context = GrasslandMembershipProvider.Open())
            {
                // ToArray runs the query while the context is still open.
                return context.Users.Where(x => x.Username == username && x.Application.Name == applicationName)
                    .SelectMany(x => x.Roles).Select(x => x.Name).ToArray();
            }
        }

        /// <summary>
        /// Adds a role of the given name; the name must be new.
        /// </summary>
        public override void CreateRole(string roleName)
        {
            using (var context = GrasslandMembershipProvider.Open())
            {
                // The check covers only this application, so the same role name may already exist
                // under another application.
                if (this.Roles(context, new[] { roleName }).Any())
                {
                    throw new ProviderException("The role " + roleName + " already exists.");
                }

                context.Roles.Add(new Role { Name = roleName, Application = GrasslandMembershipProvider.FindApplication(context, this.ApplicationName) });
                context.SaveChanges();
            }
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            this.Change(usernames, roleNames, (user, role) => user.Roles.Add(role));
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            this.Change(usernames, roleNames, (user, role) => user.Roles.Remove(role));
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) => throw new NotSupportedException();

        public override string[] FindUsersInRole(string roleName, string usernameToMatch) => throw new NotSupportedException();

        public override string[] GetAllRoles() => throw new NotSupportedException();

        public override string[] GetUsersInRole(string roleName) => throw new NotSupportedException();

        public override bool IsUserInRole(string username, string roleName) => throw new NotSupportedException();

        public override bool RoleExists(string roleName) => throw new NotSupportedException();

        private IQueryable<Role> Roles(SecurityContext context, string[] roleNames)
        {
            var applicationName = this.ApplicationName;
            return context.Roles.Where(x => roleNames.Contains(x.Name) && x.Application.Name == applicationName);
        }

        /// <summary>
        /// Applies the change to each pair of the named users and roles, all of which must exist.
        /// </summary>
        private void Change(string[] usernames, string[] roleNames, Action<User, Role> change)
        {
            var applicationName = this.ApplicationName;
            using (var context = GrasslandMembershipProvider.Open())
            {
                // Loading the users' roles with them in one query gives Add and Remove the current
                // collections to work on; empty name arrays match nothing and save nothing.
                var users = context.Users.Include(x => x.Roles).Where(x => usernames.Contains(x.Username) && x.Application.Name == applicationName).ToList();
                var roles = this.Roles(context, roleNames).ToList();
                // Users are checked before roles, and only the first missing name is reported:
                // with users ann and zed, where zed does not exist, the message names zed and
                // nothing is saved.
                var missing = usernames.Except(users.Select(x => x.Username)).Concat(roleNames.Except(roles.Select(x => x.Name))).FirstOrDefault();
                if (missing != null)
                {
                    throw new ProviderException("No user or role is named " + missing + ".");
                }

                // Every user is paired with every role: two users and three roles make six
                // changes, all saved by the one SaveChanges below.
                foreach (var user in users)
                {
                    foreach (var role in roles)
                    {
                        change(user, role);
                    }
                }

                context.SaveChanges();
            }
        }
    }
}
