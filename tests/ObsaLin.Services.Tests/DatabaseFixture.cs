using System;
using System.Data.Entity.Infrastructure;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Xunit;

namespace ObsaLin.Services.Tests
{
    /// <summary>
    /// Makes the test database (GrasslandConnection in App.config): the security and settings tables
    /// migrated as the program does, the enterprise tables made from the model. Drops it after the tests.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Connection = "name=GrasslandConnection";

        public DatabaseFixture()
        {
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            using (var context = new GrasslandDataContext()) context.Database.Initialize(false);
            // The tables are made from the model, not by the enterprise migration chain (Grassland.Database.Tests runs that);
            // the CRM context ("ObsaLinData") works on the same tables.
            System.Data.Entity.Database.SetInitializer<EnterpriseContext>(null);
            System.Data.Entity.Database.SetInitializer<CRMContext>(null);
            using (var context = new EnterpriseContext())
                context.Database.ExecuteSqlCommand(((IObjectContextAdapter)context).ObjectContext.CreateDatabaseScript());
        }

        public void Dispose() => System.Data.Entity.Database.Delete(Connection);
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
