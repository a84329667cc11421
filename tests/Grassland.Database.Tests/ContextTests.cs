/*
 * Exercises the data contexts directly against the migrated database shared by the "Database"
 * collection. One test checks that each context matches its schema. The others store applications,
 * users and roles through SecurityContext and read them back in fresh contexts. Together they
 * cover Include, paging, grouping, string and date functions translated to SQL, and the
 * ApplyChanges path that replays states recorded by an entity's EntityHandler. Each test creates
 * its own application and filters by its Id, so rows from other applications stay out of its
 * counts.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Grassland.Domain;
using Xunit;

namespace Grassland.Database.Tests
{
    [Collection("Database")]
    public class ContextTests
    {
        /// <summary>
        /// Adds the application to the context without saving. Callers save it together with the
        /// rows they attach to it.
        /// </summary>
        static Application NewApplication(SecurityContext context, string name)
        {
            var application = new Application { Name = name };
            context.Applications.Add(application);
            return application;
        }

        [Fact]
        public void Contexts_FindTheirSchemaOnTheMigratedDatabase()
        {
            // CompatibleWithModel(true) throws, rather than returning false, when the database
            // holds no model metadata.
            Assert.True(System.Data.Entity.Database.Exists(DatabaseFixture.Connection));
            using (var data = new GrasslandDataContext())
                Assert.True(data.Database.CompatibleWithModel(true));
            using (var security = new SecurityContext())
                Assert.Equal(0, security.Profiles.Count(p => p.Id < 0));
            using (var configuration = new ConfigurationContext())
                Assert.Equal(0, configuration.ConfigurationSettings.Count(s => s.Name == "none"));
        }

        [Fact]
        public void SecurityContext_StoresUsersWithRolesAndReadsThemBackWithIncludes()
        {
            using (var context = new SecurityContext())
            {
                var application = NewApplication(context, "Sales");
                var role = new Role { Name = "Cashier", Application = application };
                // Both users share the single role object, so one role row is stored with a link
                // to each user.
                foreach (var name in new[] { "ana", "ben" })
                    context.Users.Add(new User { Username = name, Name = name.ToUpper(), Application = application, Roles = { role }, CreationDate = DateTime.Today });
                context.SaveChanges();
            }
            using (var context = new SecurityContext())
            {
                var username = "ben";
                // Without the two Include calls the Roles and Application of this context-fresh
                // user would not be loaded for the asserts.
                var user = context.Users.Include(u => u.Roles).Include(u => u.Application).Single(u => u.Username == username);
                Assert.Equal("BEN", user.Name);
                Assert.Equal(DateTime.Today, user.CreationDate);
                Assert.Equal("Sales", user.Application.Name);
                Assert.Equal("Cashier", Assert.Single(user.Roles).Name);

                var role = context.Roles.Include(r => r.Users).Single(r => r.Name == "Cashier");
                // The usernames are sorted before comparing, so the test does not depend on the
                // order the database returns them in.
                Assert.Equal(new[] { "ana", "ben" }, role.Users.Select(u => u.Username).OrderBy(n => n));
            }
        }

        [Fact]
        public void SecurityContext_PagesGroupsAndFiltersUsersWithFunctions()
        {
            int applicationId;
            using (var context = new SecurityContext())
            {
                var application = NewApplication(context, "Paging");
                // Four names start with p and one with q. Only q5 has 3 failed attempts, so the
                // sum is 4 × 1 + 3 = 7, and every last login falls in month 3.
                foreach (var name in new[] { "p1", "p2", "p3", "p4", "q5" })
                    context.Users.Add(new User { Username = name, Application = application, FailedPasswordAttemptCount = name == "q5" ? 3 : 1, LastLoginDate = new DateTime(2024, 3, 5) });
                context.SaveChanges();
                applicationId = application.Id;
            }
            using (var context = new SecurityContext())
            {
                var users = context.Users.Where(u => u.ApplicationId == applicationId);
                // Ascending order is p1, p2, p3, p4, q5. Skipping 1 and taking 2 gives p2 and p3.
                Assert.Equal(new[] { "p2", "p3" }, users.OrderBy(u => u.Username).Skip(1).Take(2).Select(u => u.Username).ToArray());
                // Descending order starts with q5 and then p4.
                Assert.Equal(new[] { "q5", "p4" }, users.OrderByDescending(u => u.Username).Take(2).Select(u => u.Username).ToArray());

                // Key 1 holds four users whose greatest name is p4, and key 3 holds only q5. The
                // groups are ordered by key before the compare.
                var groups = users.GroupBy(u => u.FailedPasswordAttemptCount)
                    .Select(g => new { g.Key, Count = g.Count(), Last = g.Max(u => u.Username) }).OrderBy(g => g.Key).ToList();
                Assert.Equal(new[] { "1:4:p4", "3:1:q5" }, groups.Select(g => g.Key + ":" + g.Count + ":" + g.Last));

                var prefix = "p";
                // prefix is a captured variable, so StartsWith is translated with a query
                // parameter rather than a constant.
                Assert.Equal(4, users.Count(u => u.Username.StartsWith(prefix) && u.LastLoginDate.Month == 3));
                Assert.Equal(new[] { "Q5" }, users.Where(u => u.Username.Contains("5")).Select(u => u.Username.ToUpper()).ToArray());
                Assert.True(users.Any(u => u.Username.EndsWith("4")));
                Assert.Equal(7, users.Sum(u => u.FailedPasswordAttemptCount));
            }
        }

        [Fact]
        public void ApplyChanges_SaveStoresAddedChangedAndRemovedItems()
        {
            int applicationId, userId;
            Role kept, removed;
            using (var context = new SecurityContext())
            {
                var application = NewApplication(context, "Changes");
                var user = new User { Username = "carl", Application = application };
                context.Users.Add(user);
                // The application and user must be saved here, since the roles below are given the
                // stored ApplicationId.
                context.Save();
                applicationId = application.Id;
                userId = user.Id;

                kept = new Role { Name = "Clerk", ApplicationId = applicationId };
                removed = new Role { Name = "Temporary", ApplicationId = applicationId };
                // The roles have no Id, so ApplyChanges inserts them. The assertion expects
                // identities handed out in the order they are applied.
                context.ApplyChanges(kept);
                context.ApplyChanges(removed);
                context.Save();
                Assert.True(kept.Id > 0 && removed.Id > kept.Id);
            }
            using (var context = new SecurityContext())
            {
                // Both roles are new objects carrying stored Ids. changed is written as an update,
                // and gone as a delete because its handler is marked deleted.
                var changed = new Role { Id = kept.Id, Name = "Senior clerk", ApplicationId = applicationId };
                var gone = new Role { Id = removed.Id, Name = removed.Name, ApplicationId = applicationId };
                gone.EntityHandler.MarkAsDeleted();
                context.ApplyChanges(changed);
                context.ApplyChanges(gone);
                context.Save();
            }
            using (var context = new SecurityContext())
            {
                Assert.Equal("Senior clerk", context.Roles.Single(r => r.Id == kept.Id).Name);
                Assert.False(context.Roles.Any(r => r.Id == removed.Id));
            }
            using (var context = new SecurityContext())
            {
                // Adding a member to a collection links it; removing it again without manual
                // handling deletes the member itself.
                var role = new Role { Id = kept.Id, Name = "Senior clerk", ApplicationId = applicationId };
                // The user is given its stored Id, so the recorded addition links the existing
                // row.
                var user = new User { Id = userId, Username = "carl", ApplicationId = applicationId };
                role.EntityHandler.ManuallyHandle = true;
                // Only the addition is recorded, while the role's own Users collection stays
                // empty. ManuallyHandle is set before recording.
                role.EntityHandler.RecordAdditionToCollectionProperties("Users", user);
                context.ApplyChanges(role);
                context.Save();
            }
            using (var context = new SecurityContext())
                Assert.Equal("carl", Assert.Single(context.Roles.Include(r => r.Users).Single(r => r.Id == kept.Id).Users).Username);
            using (var context = new SecurityContext())
            {
                // AsNoTracking loads a detached graph, so ApplyChanges must attach the role and
                // work out the change from the recorded removal.
                var role = context.Roles.AsNoTracking().Include(r => r.Users).Single(r => r.Id == kept.Id);
                var member = role.Users.Single();
                role.Users.Remove(member);
                // The member is both removed from the collection and recorded as removed, with
                // ManuallyHandle left unset.
                role.EntityHandler.RecordRemovalFromCollectionProperties("Users", member);
                context.ApplyChanges(role);
                context.Save();
            }
            using (var context = new SecurityContext())
                Assert.False(context.Users.Any(u => u.Id == userId));
        }
    }
}
