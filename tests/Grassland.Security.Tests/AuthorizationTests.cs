/*
 * Checks rule naming and the authorization decision against a fixed set of roles held in a role
 * service registered in a Unity container. RuleSet<Perm>.Rule turns a property lambda into a rule
 * string. Each authorized call builds a new provider over those roles, wraps it in a guard with an
 * optional principal and asks the guard, so no state passes from one assertion to the next.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Web.Security;
using Grassland.Domain;
using Grassland.Foundation;
using Xunit;

namespace Grassland.Security.Tests
{
    public class AuthorizationTests
    {
        public class Perm
        {
            public SalesRules Sales { get; set; }
        }

        public class SalesRules
        {
            public bool Create { get; set; }
            public bool Delete { get; set; }
        }

        /// <summary>
        /// Static field initializers run before this body, so create and delete are computed before
        /// MonoWebConfiguration.Apply; the body itself runs once, before the class is first used.
        /// </summary>
        static AuthorizationTests()
        {
            MonoWebConfiguration.Apply();
        }

        private static readonly string create = RuleSet<Perm>.Rule(x => x.Sales.Create);
        private static readonly string delete = RuleSet<Perm>.Rule(x => x.Sales.Delete);

        private static Role role(string name, Dictionary<string, bool> rights)
        {
            var role = new Role { Name = name };
            // A null rights table leaves Authorization unset, as for the Stock role.
            if (rights != null) role.Authorization = new RoleAuthorization { Rights = rights };
            return role;
        }

        private static GrasslandAuthorizationProvider provider(bool noAuthentication = false)
        {
            var roles = new RoleList();
            roles.Roles.Add(role("Sales", new Dictionary<string, bool> { { create, true }, { delete, false } }));
            roles.Roles.Add(role("Stock", null));
            // Two roles share the name Twice, so a lookup of that name finds two records.
            roles.Roles.Add(role("Twice", new Dictionary<string, bool> { { create, true } }));
            roles.Roles.Add(role("Twice", new Dictionary<string, bool> { { create, true } }));
            var container = new UnityContainer();
            container.RegisterInstance<IServiceBase<Role>>(roles);
            return new GrasslandAuthorizationProvider { Container = container, LocalSettingsManager = new LocalSettings { NoAuthentication = noAuthentication } };
        }

        private static bool authorized(string user, string rule)
        {
            var guard = new GrasslandSecurityGuard { AuthorizationProvider = provider() };
            // A null user leaves UserPrincipal unset, which is the first case the refusal test
            // covers.
            if (user != null) guard.UserPrincipal = new GenericPrincipal(new GenericIdentity(user), null);
            return guard.Authorized(rule);
        }

        [Fact]
        public void Rule_NamesThePropertyPathAfterTheRulesType()
        {
            Assert.Equal("Perm.Sales.Create", create);
        }

        [Fact]
        public void Rule_RefusesABodyThatIsNoPropertyAccess()
        {
            Assert.Throws<InvalidCastException>(() => RuleSet<Perm>.Rule(x => !x.Sales.Create));
        }

        [Fact]
        public void Authorized_FollowsTheRightsOfTheUsersRole()
        {
            Assert.True(authorized("ann", create));
            Assert.False(authorized("ann", delete));
            // A rule string that no role's rights table holds is expected to be refused.
            Assert.False(authorized("ann", "Perm.Sales.Print"));
        }

        [Fact]
        public void Authorized_LetsAdministratorsAndInstallsWithoutAuthenticationThrough()
        {
            // The Sales role denies delete, yet the user bob is expected to pass it.
            Assert.True(authorized("bob", delete));
            // Here the provider is asked directly, with an empty user name; NoAuthentication true
            // is expected to grant even the delete rule that Sales denies.
            Assert.True(provider(noAuthentication: true).Authorize(new GenericPrincipal(new GenericIdentity(""), null), delete));
        }

        [Fact]
        public void Authorized_RefusesWithoutAUserRolesOrRights()
        {
            Assert.False(authorized(null, create));
            Assert.False(authorized("eve", create));
            Assert.False(authorized("dan", create));
            // A role the role service does not return (as a deleted role) grants nothing.
            Assert.False(authorized("cid", create));
            // Two stored roles of one name make the lookup fail, which the guard turns into a refusal.
            Assert.False(authorized("fay", create));
        }
    }
}
