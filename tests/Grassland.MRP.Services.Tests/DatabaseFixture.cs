using System;
using System.Data.Entity.Infrastructure;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Xunit;

namespace Grassland.MRP.Services.Tests
{
    /// <summary>
    /// Makes the test database (GrasslandConnection in App.config) with the security and settings
    /// tables migrated as the program does and the enterprise tables made from the model. Drops it after the tests.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Connection = "name=GrasslandConnection";

        public DatabaseFixture()
        {
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            using (var context = new GrasslandDataContext()) context.Database.Initialize(false);
            // The enterprise tables are made from the model on the same database, not by the
            // enterprise migration chain (Grassland.Database.Tests runs that).
            System.Data.Entity.Database.SetInitializer<EnterpriseContext>(null);
            using (var context = new EnterpriseContext())
                context.Database.ExecuteSqlCommand(((IObjectContextAdapter)context).ObjectContext.CreateDatabaseScript());
        }

        public void Dispose() => System.Data.Entity.Database.Delete(Connection);
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
