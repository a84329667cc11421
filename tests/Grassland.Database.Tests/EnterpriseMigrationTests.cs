/*
 * Runs the enterprise and CRM migration configurations against a throwaway database named by the
 * EnterpriseMigrationTests connection string. OnFreshDatabase removes any leftover copy, runs the
 * test, then deletes the database even when the test fails, so every test starts with no database
 * at all. Each test runs its migration twice and checks that the second run changes nothing.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Linq;
using Grassland.Enterprise.Domain;
using Xunit;
using CRMConfiguration = Grassland.Enterprise.Domain.CRMContextMigrations.Configuration;
using EnterpriseConfiguration = Grassland.Enterprise.Domain.EnterpriseContextMigrations.Configuration;

namespace Grassland.Database.Tests
{
    /// <summary>
    /// The enterprise and CRM initializers' migrations on a database of their own
    /// (EnterpriseMigrationTests in App.config), made and dropped by each test. The initializers
    /// themselves migrate GrasslandConnection, so the same migrations run here on this connection.
    /// </summary>
    public class EnterpriseMigrationTests
    {
        /// <summary>
        /// Name is used bare for DbConnectionInfo, and with the "name=" prefix for the context
        /// constructor and the Database statics. Both resolve the same App.config entry.
        /// </summary>
        const string Name = "EnterpriseMigrationTests", Connection = "name=" + Name;

        static void OnFreshDatabase(Action test)
        {
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            try { test(); }
            finally { System.Data.Entity.Database.Delete(Connection); }
        }

        [Fact]
        public void EnterpriseContextInitializer_BuildsTheModelsSchemaAndSeeds_ASecondRunChangesNothing() => OnFreshDatabase(() =>
        {
            using (var context = new EnterpriseContext(Connection))
            {
                // Passing true makes the initializer migrate the connection of the context it is
                // given rather than the configuration's default.
                var initializer = new MigrateDatabaseToLatestVersion<EnterpriseContext, EnterpriseConfiguration>(true, new EnterpriseConfiguration());
                initializer.InitializeDatabase(context);
                Assert.Equal("Cash", context.PaymentMethods.Single().Name);
                Assert.Empty(context.SalesOrders.Include(o => o.SalesOrderLines).ToList());
                // After this second run the seed must still leave exactly one payment method, with
                // eight retail discounts.
                initializer.InitializeDatabase(context);
                Assert.Equal(1, context.PaymentMethods.Count());
                Assert.Equal(8, context.RetailDiscounts.Count());
            }
            var migrator = new DbMigrator(new EnterpriseConfiguration { TargetDatabase = new DbConnectionInfo(Name) });
            // The local list is compared with the database's list reversed, so the database list
            // is expected newest first.
            Assert.Equal(migrator.GetLocalMigrations(), migrator.GetDatabaseMigrations().Reverse());
        });

        [Fact]
        public void CRMContextInitializer_BuildsItsSchemaByAutomaticMigration_ASecondRunChangesNothing() => OnFreshDatabase(() =>
        {
            var migrator = new DbMigrator(new CRMConfiguration { TargetDatabase = new DbConnectionInfo(Name) });
            migrator.Update();
            migrator.Update();
            // Automatic migration leaves a single history entry, and the repeated Update adds
            // none.
            Assert.Single(migrator.GetDatabaseMigrations());
            using (var context = new EnterpriseContext(Connection))
                Assert.Equal(0, context.Database.SqlQuery<int>("SELECT COUNT(*)::int FROM dbo.\"Users\"").Single());
        });
    }
}
