/*
 * Exercises ApplyChanges on SecurityContext without a database. Each test hands the context Role
 * and User objects it is not yet tracking, then checks the Entity Framework state the context
 * gives them. The static constructor installs an offline configuration before any context is
 * built. The flags set beforehand on an entity's EntityHandler decide the outcome: marked deleted,
 * removals recorded from a collection, or manual handling.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Grassland.Domain;
using Xunit;

namespace Grassland.Domain.Tests
{
    public class BaseContextTests
    {
        /// <summary>Lets EF build the model without asking the server its version, and keeps it
        /// from creating the database, so no connection is opened.</summary>
        private class OfflineConfiguration : DbConfiguration
        {
            public OfflineConfiguration()
            {
                SetManifestTokenResolver(new FixedToken());
                // A null initializer turns off database creation for SecurityContext only.
                SetDatabaseInitializer<SecurityContext>(null);
            }
        }

        private class FixedToken : IManifestTokenResolver
        {
            /// <summary>
            /// Returns a fixed provider manifest token without touching the connection, which is
            /// what lets the model build offline.
            /// </summary>
            public string ResolveManifestToken(DbConnection connection) => "2008";
        }

        /// <summary>
        /// DbConfiguration.SetConfiguration must run before the first context is used in the app
        /// domain. A static constructor runs once, before any test in this class creates a
        /// SecurityContext.
        /// </summary>
        static BaseContextTests()
        {
            DbConfiguration.SetConfiguration(new OfflineConfiguration());
        }

        [Fact]
        public void ApplyChanges_AddsNewItemsAndMarksKnownItemsModified()
        {
            using (var context = new SecurityContext())
            {
                // An Id of 0 is expected to make the role new, so it is Added; a nonzero Id makes
                // it an existing role, so it is marked Modified.
                var added = new Role { Name = "Sales" };
                var changed = new Role { Id = 3, Name = "Stock" };

                context.ApplyChanges(added);
                context.ApplyChanges(changed);

                Assert.Equal(EntityState.Added, context.Entry(added).State);
                Assert.Equal(EntityState.Modified, context.Entry(changed).State);
            }
        }

        [Fact]
        public void ApplyChanges_DeletesItemsMarkedDeletedAndMembersRemovedFromACollection()
        {
            using (var context = new SecurityContext())
            {
                var deleted = new Role { Id = 4 };
                deleted.EntityHandler.MarkAsDeleted();
                var user = new User { Id = 9 };
                var role = new Role { Id = 5 };
                // Recording that user was removed from the role's Users collection is expected to
                // delete the user itself when ApplyChanges runs.
                role.EntityHandler.RecordRemovalFromCollectionProperties("Users", user);

                context.ApplyChanges(deleted);
                context.ApplyChanges(role);

                Assert.Equal(EntityState.Deleted, context.Entry(deleted).State);
                Assert.Equal(EntityState.Deleted, context.Entry(user).State);
            }
        }

        [Fact]
        public void ApplyChanges_WhenManuallyHandled_UnlinksARemovedMemberWithoutDeletingIt()
        {
            using (var context = new SecurityContext())
            {
                var user = new User { Id = 9 };
                var role = new Role { Id = 5 };
                // With ManuallyHandle set, the same recorded removal only takes the user out of
                // role.Users and leaves its state Unchanged.
                role.EntityHandler.ManuallyHandle = true;
                role.EntityHandler.RecordRemovalFromCollectionProperties("Users", user);

                context.ApplyChanges(role);

                Assert.Equal(EntityState.Unchanged, context.Entry(user).State);
                Assert.DoesNotContain(user, role.Users);
            }
        }
    }
}
