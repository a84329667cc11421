using System;
using System.Data.Entity;
using Grassland.Domain;
using Xunit;

namespace Grassland.Database.Tests
{
    /// <summary>
    /// Makes the test database (GrasslandConnection in App.config) the way the program does: the
    /// GrasslandDataContext initializer migrates it to the latest model. Drops it after the tests.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Connection = "name=GrasslandConnection";

        public DatabaseFixture()
        {
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            using (var context = new GrasslandDataContext()) context.Database.Initialize(false);
        }

        public void Dispose() => System.Data.Entity.Database.Delete(Connection);
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
