/*
 * Runs the security guard's user management against real membership and role providers on a test
 * database: creating users, logging on, lockout, password change and reset, and role assignment.
 * MonoWebConfiguration wires the providers from this App.config once, and SecurityDatabase gives
 * the test class an empty database. Each test uses its own user names, because the database
 * persists across all tests of the class.
 */
using System;
using System.Configuration;
using System.Configuration.Provider;
using System.Linq;
using System.Reflection;
using System.Web.Configuration;
using System.Web.Security;
using Grassland.Domain;
using Xunit;

namespace Grassland.Security.Tests
{
    /// <summary>
    /// Mono's Membership and Roles read only a hosted web application's or the running program's
    /// configuration, and on first use switch ConfigurationManager over to it: hand them the sections
    /// of this App.config and switch it back (elsewhere they read it themselves). Runs once, before
    /// any test touches them.
    /// </summary>
    internal static class MonoWebConfiguration
    {
        static MonoWebConfiguration()
        {
            // The hidden static fields below are runtime internals reached by reflection; where
            // one is missing, the null-conditional calls skip it.
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
            var configurationSystem = typeof(ConfigurationManager).GetField("configSystem", hidden);
            // Captured before any section is read, so it can be put back at the end.
            var own = configurationSystem?.GetValue(null);
            var roles = ConfigurationManager.GetSection("system.web/roleManager");
            var section = (MembershipSection)ConfigurationManager.GetSection("system.web/membership");
            typeof(Roles).GetField("config", hidden)?.SetValue(null, roles);
            var providers = new MembershipProviderCollection();
            // Builds the providers named in the membership section, then installs them and the
            // section's default provider as Membership's own.
            ProvidersHelper.InstantiateProviders(section.Providers, providers, typeof(MembershipProvider));
            typeof(Membership).GetField("providers", hidden)?.SetValue(null, providers);
            typeof(Membership).GetField("provider", hidden)?.SetValue(null, providers[section.DefaultProvider]);
            // Restores the configuration system captured above.
            configurationSystem?.SetValue(null, own);
        }

        /// <summary>
        /// Empty: calling it forces the static constructor to run, and the runtime runs that
        /// constructor only once.
        /// </summary>
        internal static void Apply()
        {
        }
    }

    /// <summary>
    /// Drops the test database (GrasslandConnection in App.config) before and after the tests; the
    /// providers make it through the Data context's initializer.
    /// </summary>
    public sealed class SecurityDatabase : IDisposable
    {
        public SecurityDatabase()
        {
            MonoWebConfiguration.Apply();
            // A database left by an earlier run is removed before the tests start.
            if (System.Data.Entity.Database.Exists("name=GrasslandConnection")) Dispose();
        }

        public void Dispose() => System.Data.Entity.Database.Delete("name=GrasslandConnection");
    }

    /// <summary>
    /// xUnit creates the SecurityDatabase fixture once for this class and disposes it after the
    /// class's last test.
    /// </summary>
    public class MembershipTests : IClassFixture<SecurityDatabase>
    {
        /// <summary>
        /// A new guard per test, since xUnit creates a class instance for every test.
        /// </summary>
        private readonly GrasslandSecurityGuard guard = new GrasslandSecurityGuard();

        [Fact]
        public void Guard_CreatesAUserWhoLogsOnWithTheRightPasswordOnly()
        {
            Assert.True(guard.CreateUser("amy", "first secret", "amy@example.org"));
            // A second user with the same name is refused with false.
            Assert.False(guard.CreateUser("amy", "other"));

            Assert.False(guard.Authenticate("amy", "wrong"));
            // A failed logon leaves no current user, which shows as an empty string.
            Assert.Equal(string.Empty, guard.CurrentUser);
            Assert.True(guard.Authenticate("amy", "first secret"));
            Assert.Equal("amy", guard.CurrentUser);

            using (var context = new SecurityContext())
            {
                var stored = context.Users.Single(x => x.Username == "amy");
                Assert.Equal("Grassland", context.Applications.Single(x => x.Id == stored.ApplicationId).Name);
                // The stored password must not contain the plain text. After one failed and one
                // successful logon, the failure count is back to 0.
                Assert.DoesNotContain("first secret", stored.Password);
                Assert.Equal(0, stored.FailedPasswordAttemptCount);
            }
        }

        [Fact]
        public void Guard_LocksAUserOutAfterTheConfiguredFailedAttemptsUntilUnblocked()
        {
            guard.CreateUser("lou", "secret");
            Assert.False(guard.ValidateUser("lou", "wrong"));
            Assert.False(guard.ValidateUser("lou", "wrong"));
            // Two failures followed by a success do not lock the user out.
            Assert.True(guard.ValidateUser("lou", "secret"));

            // Three failures in a row lock the user out, after which even the right password
            // fails.
            for (var i = 0; i < 3; i++) Assert.False(guard.ValidateUser("lou", "wrong"));
            Assert.False(guard.ValidateUser("lou", "secret"));
            Assert.True(Membership.GetUser("lou").IsLockedOut);

            guard.UnblockUser("lou");
            Assert.True(guard.ValidateUser("lou", "secret"));
        }

        [Fact]
        public void Guard_ChangesThePasswordGivenTheOldOneAndResetsItToTodaysDate()
        {
            guard.CreateUser("cal", "old");
            // A wrong old password throws and leaves the password unchanged.
            Assert.Throws<MembershipPasswordException>(() => guard.ChangePassword("cal", "wrong", "lost"));
            Assert.False(guard.ValidateUser("cal", "lost"));

            guard.ChangePassword("cal", "old", "new");
            Assert.False(guard.ValidateUser("cal", "old"));
            Assert.True(guard.ValidateUser("cal", "new"));

            guard.ResetPassword("cal");
            // A reset sets the password to today's date, written as a two-digit day, two-digit
            // month and four-digit year.
            Assert.True(guard.ValidateUser("cal", DateTime.Today.ToString("ddMMyyyy")));
        }

        [Fact]
        public void Guard_SetsTheUsersRolesToTheGivenOnes()
        {
            guard.CreateUser("rae", "secret");
            Roles.CreateRole("Clerk");
            Roles.CreateRole("Buyer");
            // Creating a role that already exists throws.
            Assert.Throws<ProviderException>(() => Roles.CreateRole("Clerk"));

            guard.AddUserToRole("rae", new[] { "Clerk", "Buyer" });
            Assert.Equal(new[] { "Buyer", "Clerk" }, guard.GetRoles("rae").OrderBy(x => x));

            // A second call replaces the user's roles rather than adding to them; logging on again
            // refreshes the principal with the new set.
            guard.AddUserToRole("rae", new[] { "Buyer" });
            guard.Authenticate("rae", "secret");
            Assert.Equal(new[] { "Buyer" }, guard.GetRoles("rae"));
            Assert.True(guard.UserPrincipal.IsInRole("Buyer"));
            Assert.False(guard.UserPrincipal.IsInRole("Clerk"));

            // Assigning a role that does not exist throws.
            Assert.Throws<ProviderException>(() => guard.AddUserToRole("rae", new[] { "Buyer", "Nobody" }));
        }
    }
}
