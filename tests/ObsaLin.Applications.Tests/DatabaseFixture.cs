using System;
using System.Data.Entity;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Xunit;
using EnterpriseMigrations = Grassland.Enterprise.Domain.EnterpriseContextMigrations.Configuration;

namespace ObsaLin.Applications.Tests
{
    /// <summary>
    /// Makes the test database (GrasslandConnection in App.config) as the program does: the security
    /// and settings tables by their initializer, the enterprise tables by the enterprise migrations.
    /// Drops it after the tests.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Connection = "name=GrasslandConnection";

        public DatabaseFixture()
        {
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            using (var context = new GrasslandDataContext()) context.Database.Initialize(false);
            System.Data.Entity.Database.SetInitializer<CRMContext>(null);
            using (var context = new EnterpriseContext(Connection))
                new MigrateDatabaseToLatestVersion<EnterpriseContext, EnterpriseMigrations>(true, new EnterpriseMigrations()).InitializeDatabase(context);
        }

        public void Dispose() => System.Data.Entity.Database.Delete(Connection);
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
