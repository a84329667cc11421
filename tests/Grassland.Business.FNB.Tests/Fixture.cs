/*
 * Test scaffolding for the FNB tests. DatabaseFixture drops and rebuilds the test database once
 * for the Database collection, creating the settings tables and then the FNB tables. Shell
 * registers in its own Unity container what the shell and FNB module would: region managers, an
 * event aggregator, stub license, user and machine settings, and data services over the test
 * database. It also builds the configuration manager from those registrations and gives each test
 * instance a fresh data folder, deleted in Dispose.
 */
using System;
using System.IO;
using Grassland.Business;
using Grassland.Business.FNB.Domains;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure.Navigation;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.Business.FNB.Tests
{
    /// <summary>
    /// Makes the test database (GrasslandConnection in App.config): the settings tables as the
    /// program migrates them and the FNB tables through FNBContext's own initializer. Drops it after
    /// the tests.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Connection = "name=GrasslandConnection";

        public DatabaseFixture()
        {
            // Runs before any database work, so it is in place for everything the fixture and
            // tests create.
            FileOrganizer.Tests.WpfShadow.Install();
            // Deleting an existing database first means each run starts from empty tables,
            // whatever a failed earlier run left.
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            // Initialize(false) runs a context's initializer only if it has not yet run for that
            // context type in this app domain. The settings tables are built first, then the FNB
            // tables in the same database.
            using (var context = new GrasslandDataContext()) context.Database.Initialize(false);
            using (var context = new FNBContext()) context.Database.Initialize(false);
        }

        /// <summary>
        /// Drops the database once every test in the collection has finished.
        /// </summary>
        public void Dispose() => System.Data.Entity.Database.Delete(Connection);
    }

    /// <summary>
    /// The name must match the [Collection("Database")] on the test classes for them to share this
    /// fixture.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }

    /// <summary>
    /// What the shell and FNBModule register, over the test database and a data folder of its own.
    /// </summary>
    public class Shell : IDisposable
    {
        class NoRecheck : ILicenseManager
        {
            /// <summary>
            /// The license stub never rechecks, accepts every validation, and returns null for
            /// results and features.
            /// </summary>
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        class Guard : IGrasslandAuthenticationManager
        {
            /// <summary>
            /// Every action is attributed to the user tester.
            /// </summary>
            public string CurrentUser => "tester";
        }

        /// <summary>
        /// Only CurrentDataFolder is set. Save and Reset do nothing, so no machine settings are
        /// written anywhere.
        /// </summary>
        class Machine : ILocalSettingsManager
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
        /// <summary>
        /// A GUID in the name gives each test instance its own folder, so saved map state never
        /// leaks between tests.
        /// </summary>
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "fnb-tests-" + Guid.NewGuid().ToString("N"));

        public Shell()
        {
            Directory.CreateDirectory(DataFolder);
            var regions = new RegionManager();
            // A second region manager, registered as DataActionManager, already holds the action
            // region for code that resolves it by that name.
            var dataAction = new RegionManager();
            dataAction.Regions.Add(new Region { Name = GrasslandNavigationService.ActionRegion });
            Container.RegisterInstance<IRegionManager>(regions)
                .RegisterInstance<IRegionManager>("DataActionManager", dataAction)
                .RegisterInstance<IEventAggregator>(new EventAggregator())
                .RegisterInstance<ILicenseManager>(new NoRecheck())
                .RegisterInstance<IGrasslandAuthenticationManager>(new Guard())
                .RegisterInstance<ILocalSettingsManager>(new Machine { CurrentDataFolder = DataFolder })
                .RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data")
                .RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>));
            // As FNBModule registers them.
            Container.RegisterType<IGrasslandDataContext, FNBContext>("FNBData")
                .RegisterType<IServiceBase<Layout>, FNB.Services.LayoutService>();
            // The configuration manager is built by hand from the container's services, then
            // registered as an instance so every later resolve shares it.
            Settings = new GrasslandConfigurationManager(Container.Resolve<IServiceBase<ConfigurationSetting>>(), new ExceptionManager(), Container.Resolve<ILocalSettingsManager>(), new NoRecheck());
            Container.RegisterInstance(Settings);
        }

        /// <summary>
        /// The file the table map saves its state to and restores it from.
        /// </summary>
        public string TempFile => Path.Combine(DataFolder, "POSData.temp");

        /// <summary>
        /// Removes the folder and everything in it after each test.
        /// </summary>
        public void Dispose() => Directory.Delete(DataFolder, true);
    }
}
