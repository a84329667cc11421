/*
 * Sets up what the tests share: a collection fixture that rebuilds the database once for the
 * "Database" collection, and the static Server helpers. Start makes a Unity container with fixed
 * local implementations of licensing, authentication, machine settings and configuration, then
 * runs ServerModule's initialization; Shell builds on Start with regions, runtime storage and
 * Prism's navigation types, then initializes FileOrganizerModule. AddGateway writes a gateway row
 * through its own context, Rules chains filing units, and NewFolder and FreePort give each test
 * its own folders and ports. The fixture installs WpfShadow before any test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using FileOrganizer;
using FileOrganizer.Domains;
using Grassland.Foundation;
using Grassland.Security;
using Microsoft.Practices.EnterpriseLibrary.Security;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Xunit;

namespace FileOrganizer.Tests
{
    /// <summary>
    /// Makes the test database (GrasslandConnection in App.config) through FileOrganizerContextInitializer,
    /// as the program does, and drops it after the tests.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        /// <summary>
        /// Entity Framework's "name=" form reads the connection string of that name from the config
        /// file.
        /// </summary>
        public const string Connection = "name=GrasslandConnection";

        public DatabaseFixture()
        {
            // Installed once, before the database is built and before any test runs.
            WpfShadow.Install();
            // A database left by an earlier run is dropped, so the initializer seeds from scratch.
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            // Initialize(false) runs the initializer unless it has already run in this process.
            using (var context = new FileOrganizerContext()) context.Database.Initialize(false);
        }

        /// <summary>
        /// Runs once, after every test of the collection.
        /// </summary>
        public void Dispose() => System.Data.Entity.Database.Delete(Connection);
    }

    /// <summary>
    /// Ties the "Database" name on the test classes to this fixture, so they share one instance.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }

    /// <summary>
    /// The server side as the shell sets it up: its services (ServerModule) and what the shell registers.
    /// </summary>
    static class Server
    {
        /// <summary>
        /// Validate does nothing and CheckLicense returns null, so no license is read.
        /// </summary>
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
            /// "tester" matches the uploader, downloader and audit names the tests write.
            /// </summary>
            public string CurrentUser => "tester";
        }

        /// <summary>
        /// Kept only in memory: Save and Reset do nothing, and IsServer starts true with IsClient
        /// false, the roles of a server install.
        /// </summary>
        public class Machine : ILocalSettingsManager
        {
            public double WinLeft { get; set; } public double WinTop { get; set; } public double WinHeight { get; set; }
            public double WinWidth { get; set; } public int WinState { get; set; } public bool KeepLogIn { get; set; }
            public string User { get; set; } public string Password { get; set; } public string ServerAddress { get; set; }
            public string Title { get; set; } public bool IsClient { get; set; } public bool IsServer { get; set; } = true;
            public bool IsHideWhenMinimized { get; set; } public bool IsStandalone { get; set; } public bool IsSingleUser { get; set; }
            public bool NoAuthentication { get; set; } public bool ShowOnlineResource { get; set; } public string DataDirectoryPath { get; set; }
            public string Email { get; set; } public string CompanyName { get; set; } public string ProductCode { get; set; }
            public DateTime StartDate { get; set; } public string CurrentDataFolder { get; set; }
            public void Save() { }
            public void Reset() { }
        }

        /// <summary>Settings kept in memory, named by their property path.</summary>
        public class Settings : IConfigurationManager
        {
            /// <summary>
            /// Keyed by property path, the lambda body text Section builds.
            /// </summary>
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            /// <summary>
            /// Each call returns a new Section over the same dictionary, so values set through one
            /// are read through any other.
            /// </summary>
            public IConfigurationSet<T> Set<T>() => new Section<T>(this);
            public void Save() { }
            /// <summary>
            /// A missing key gives default(T); a stored value of another type throws
            /// InvalidCastException from the cast.
            /// </summary>
            public T Get<T>(string propertyName) => Values.TryGetValue(propertyName, out var v) ? (T)v : default(T);
            public object Get(Type type, string propertyName) => Values.TryGetValue(propertyName, out var v) ? v : null;
            /// <summary>
            /// The local flag, and hasDefault below, are ignored; the last value set wins.
            /// </summary>
            public void Configure<T>(string configurationName, T value, bool local = false) => Values[configurationName] = value;
            public void Configure<T>(string configurationName, T value, bool local, bool hasDefault) => Values[configurationName] = value;

            class Section<T> : IConfigurationSet<T>
            {
                private readonly Settings settings;
                public Section(Settings settings) { this.settings = settings; }
                /// <summary>
                /// The key is the expression body's text: x =&gt; x.Notification.Email.SMTPServer
                /// stores under "x.Notification.Email.SMTPServer", so a reader finds it only
                /// through a lambda with the same parameter name and path.
                /// </summary>
                public void Configure<T1>(Expression<Func<T, T1>> expression, T1 value) => settings.Configure(expression.Body.ToString(), value);
                public T1 Get<T1>(Expression<Func<T, T1>> expression) => settings.Get<T1>(expression.Body.ToString());
            }
        }

        public static IUnityContainer Start(Settings settings, string dataFolder)
        {
            // Every call builds a fresh container, so tests share only the database.
            var container = new UnityContainer();
            container.RegisterInstance<ILicenseManager>(new NoRecheck());
            container.RegisterInstance<IGrasslandAuthenticationManager>(new Guard());
            container.RegisterInstance<ILocalSettingsManager>(new Machine { CurrentDataFolder = dataFolder });
            container.RegisterInstance<IConfigurationManager>(settings);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterSingleton<PushManager>();
            container.RegisterSingleton<ConnectionManager>();
            container.RegisterSingleton<WebAccessMonitor>();
            // Resolving the authorization provider always yields null.
            container.RegisterFactory<IAuthorizationProvider>(_ => null);
            // Registered under the name "Web", a new guard for each resolve.
            container.RegisterType<IGrasslandSecurityGuard, GrasslandSecurityGuard>("Web", new PerResolveLifetimeManager());
            // Its hosts do not open here (no WCF endpoints are configured); its services are registered still.
            new ServerModule { Container = container }.Initialize();
            // The global locator points at this container; each later Start or Shell replaces it,
            // so the latest container wins.
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => new UnityServiceLocatorAdapter(container));
            return container;
        }

        class Storage : IRuntimeStorage
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            /// <summary>
            /// A missing key or a value of another type both give default(T).
            /// </summary>
            public T GetConfiguration<T>(string propertyName) => values.TryGetValue(propertyName, out var v) && v is T t ? t : default(T);
            public void Configure<T>(string configurationName, T value) => values[configurationName] = value;
            public void Remove(string configurationName) => values.Remove(configurationName);
        }

        /// <summary>The region view registry with no window: a view registered for a region stands there as its type.</summary>
        public class ViewTypes : RegionViewRegistry
        {
            public ViewTypes(IServiceLocator locator) : base(locator) { }
            /// <summary>
            /// Returns the type itself instead of constructing the view, so no WPF view is ever
            /// built.
            /// </summary>
            protected override object CreateInstance(Type type) => type;
        }

        /// <summary>
        /// A server install's screens on the same container: what the shell registers (its regions, the
        /// work pane's region manager, runtime storage, the guard, the regions' navigation), then
        /// FileOrganizerModule as the shell starts it.
        /// </summary>
        public static IUnityContainer Shell(Settings settings, string dataFolder)
        {
            // Start's registrations come first, since the module below resolves the server
            // services.
            var container = Start(settings, dataFolder);
            // The work pane's own region manager, with the action region already in place.
            var dataAction = new RegionManager();
            dataAction.Regions.Add(new Region { Name = GrasslandNavigationService.ActionRegion });
            // The default region manager is unnamed; the work pane's is named "DataActionManager",
            // the name the explorer test reads it by.
            container.RegisterInstance<IRegionManager>(new RegionManager())
                .RegisterInstance<IRegionManager>("DataActionManager", dataAction)
                .RegisterInstance<IRegionViewRegistry>(new ViewTypes(new UnityServiceLocatorAdapter(container)))
                .RegisterInstance<IRuntimeStorage>(new Storage())
                .RegisterType<IGrasslandSecurityGuard, GrasslandSecurityGuard>()
                // The regions' navigation, as the bootstrapper registers it.
                .RegisterSingleton<IServiceLocator, UnityServiceLocatorAdapter>()
                .RegisterType<IRegionNavigationJournalEntry, RegionNavigationJournalEntry>()
                .RegisterType<IRegionNavigationJournal, RegionNavigationJournal>()
                .RegisterType<IRegionNavigationService, RegionNavigationService>()
                .RegisterSingleton<IRegionNavigationContentLoader, RegionNavigationContentLoader>();
            // Resolved from the container so its constructor gets these registrations, and
            // initialized last, once all of them exist.
            container.Resolve<FileOrganizerModule>().Initialize();
            return container;
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopped at once, so the caller's host can bind the port.
            listener.Stop();
            return port;
        }

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no dashes, a unique folder name under the
            // temp path; it is not removed afterwards.
            var path = Path.Combine(Path.GetTempPath(), "fo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static FileOrganizerConfiguration AddGateway(string name, string folder, bool privateAccess = false, string accessCode = null, Action<FileOrganizerConfiguration> with = null)
        {
            using (var context = new FileOrganizerContext())
            {
                // Web access is on, and EnableAccessCode is on exactly when a code is given.
                var gateway = new FileOrganizerConfiguration
                {
                    Name = name, DestinationPath = folder, WebAccess = true, PrivateAccess = privateAccess,
                    EnableAccessCode = accessCode != null, AccessCode = accessCode,
                    Audit = new Grassland.Domain.GrasslandAudit { CreatedBy = "tester", UpdatedBy = "tester" },
                };
                // The tweak runs before Add, so its changes go into the same insert.
                with?.Invoke(gateway);
                context.FileOrganizerConfigurations.Add(gateway);
                context.SaveChanges();
                // SaveChanges has filled in the generated Id; the context is disposed, so the
                // returned gateway is no longer tracked.
                return gateway;
            }
        }

        /// <summary>A gateway's filing rules: the units chained in order, the first one returned.</summary>
        public static FileOrganizerGroupUnit Rules(params FileOrganizerGroupUnit[] units)
        {
            // Rules(a, b, c) sets a.Child to b and b.Child to c and returns a; an empty array
            // throws IndexOutOfRangeException at units[0].
            for (var i = 1; i < units.Length; i++) units[i - 1].Child = units[i];
            return units[0];
        }
    }
}
