using System;
using System.Data.Entity.Infrastructure;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Xunit;

namespace BusinessAPIExtension.Tests
{
    /// <summary>
    /// Makes the test database (GrasslandConnection in App.config): the GrasslandDataContext
    /// initializer migrates its part; the enterprise tables are made from EnterpriseContext's model,
    /// not by its migration chain (Grassland.Database.Tests runs that). Drops the database after the tests.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Connection = "name=GrasslandConnection";

        public DatabaseFixture()
        {
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            using (var context = new GrasslandDataContext()) context.Database.Initialize(false);
            // The CRM context ("ObsaLinData", the invoices' service) works on the same tables.
            System.Data.Entity.Database.SetInitializer<CRMContext>(null);
            using (var context = new EnterpriseContext())
                context.Database.ExecuteSqlCommand(((IObjectContextAdapter)context).ObjectContext.CreateDatabaseScript());
        }

        public void Dispose() => System.Data.Entity.Database.Delete(Connection);
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
