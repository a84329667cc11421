/*
 * Test scaffolding for the MY tests. DatabaseFixture drops the test database, builds the settings
 * tables through their context's initializer, and creates the enterprise tables from the model's
 * own script. Shell registers a standalone single-user setup in a Unity container, with
 * EnterpriseContext as the default data context, and builds the configuration manager from that
 * container. Documents<T> is an in-memory list that stands in for a document service, so service
 * classes can be fed fixed documents.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Xunit;

namespace Grassland.Business.MY.Tests
{
    /// <summary>
    /// Makes the test database (GrasslandConnection in App.config): the settings tables migrated as
    /// the program does, the enterprise tables made from the model. Drops it after the tests.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Connection = "name=GrasslandConnection";

        public DatabaseFixture()
        {
            // Starting from a dropped database means the creation script below never meets tables
            // that already exist.
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            using (var context = new GrasslandDataContext()) context.Database.Initialize(false);
            // A null initializer stops Entity Framework from creating or checking the database for
            // EnterpriseContext, which would clash with the tables already made.
            System.Data.Entity.Database.SetInitializer<EnterpriseContext>(null);
            // CreateDatabaseScript emits the DDL for the model's tables. Running it adds them to
            // the database that already holds the settings tables.
            using (var context = new EnterpriseContext())
                context.Database.ExecuteSqlCommand(((IObjectContextAdapter)context).ObjectContext.CreateDatabaseScript());
        }

        /// <summary>
        /// Drops the database once every test in the collection has finished.
        /// </summary>
        public void Dispose() => System.Data.Entity.Database.Delete(Connection);
    }

    /// <summary>
    /// The name must match the [Collection("Database")] on MYTests for it to share this fixture.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }

    /// <summary>
    /// What the shell registers for a standalone install, over the test database.
    /// </summary>
    public class Shell
    {
        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        class Guard : IGrasslandAuthenticationManager
        {
            /// <summary>
            /// Every action is attributed to tester, which is the user shown on the GST report
            /// page.
            /// </summary>
            public string CurrentUser => "tester";
        }

        /// <summary>
        /// Public so tests can build their own machine settings. Save and Reset do nothing.
        /// </summary>
        public class Machine : ILocalSettingsManager
        {
            public double WinLeft { get; set; } public double WinTop { get; set; } public double WinHeight { get; set; }
            public double WinWidth { get; set; } public int WinState { get; set; } public bool KeepLogIn { get; set; }
            public string User { get; set; } public string Password { get; set; } public string ServerAddress { get; set; }
            public string Title { get; set; } public bool IsClient { get; set; } public bool IsServer { get; set; }
            public bool IsHideWhenMinimized { get; set; } public bool IsStandalone { get; set; } public bool IsSingleUser { get; set; }
            public bool NoAuthentication { get; set; } public bool ShowOnlineResource { get; set; } public string DataDirectoryPath { get; set; }
            public string Email { get; set; } public string CompanyName { get; set; } public string ProductCode { get; set; }
            public DateTime StartDate { get; set; } public string CurrentDataFolder { get; set; }
            public void Save() { }
            public void Reset() { }
        }

        public readonly IUnityContainer Container = new UnityContainer();
        public readonly IConfigurationManager Settings;

        public Shell()
        {
            // The unnamed registration makes EnterpriseContext the default data context, while
            // GrasslandDataContext is available by the name Data.
            Container.RegisterType<IGrasslandDataContext, EnterpriseContext>()
                .RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data")
                .RegisterInstance<ILicenseManager>(new NoRecheck())
                .RegisterInstance<IGrasslandAuthenticationManager>(new Guard())
                .RegisterInstance<ILocalSettingsManager>(new Machine { IsStandalone = true, IsSingleUser = true })
                .RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>))
                .RegisterInstance<IRuntimeStorage>(new Grassland.RuntimeStorage());
            // The configuration manager is built from the container's services and registered as
            // an instance so every resolve shares it.
            Settings = new GrasslandConfigurationManager(Container.Resolve<IServiceBase<ConfigurationSetting>>(), new ExceptionManager(), Container.Resolve<ILocalSettingsManager>(), new NoRecheck());
            Container.RegisterInstance(Settings);
        }
    }

    /// <summary>Documents held in memory, whatever the query.</summary>
    public class Documents<T> : List<T>, IServiceBase<T>, ICollectionService<T> where T : GrasslandEntity, new()
    {
        /// <summary>
        /// Returns the list itself whatever the query, so filters a service passes, such as it.Id
        /// &gt; 0, select nothing away. Every other member throws.
        /// </summary>
        public IEnumerable<T> GetCollection(string query = null, params string[] includes) => this;
        public T GetItemById(int? id, params string[] includes) => throw new NotSupportedException();
        public T GetItem(string id, params string[] includes) => throw new NotSupportedException();
        public IResultSet<T> Query(QueryModel query) => throw new NotSupportedException();
        public T Submit(T model) => throw new NotSupportedException();
        public void Delete(T item) => throw new NotSupportedException();
    }
}
