/*
 * Starts the desktop program through Prism's Unity bootstrapper, whose base class calls these
 * overrides in turn. It builds the module catalog from a folder plus the core module, fills the
 * container, maps region adapters, and then creates and shows the main window. ConfigureContainer
 * sets the data directory from local settings and registers the shared singletons. It then
 * registers the services, data context and security guard for either a client or a standalone or
 * server install, followed by Prism's default registrations. Before the window shows, the
 * configuration file's protection provider is checked, and a mismatch stops startup with an
 * exception.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using UnityConfiguration;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;

namespace Grassland
{
    /// <summary>
    /// Prism's Run calls these overrides in a fixed order: module catalog, container, region
    /// adapter mappings, shell creation and showing, then module initialization. So everything
    /// registered in ConfigureContainer exists before the main window is resolved.
    /// </summary>
    public class GrasslandBootstrapper : UnityBootstrapper
    {
        /// <summary>
        /// The modules are the assemblies in the Modules folder beside the program (their parts'
        /// builds copy them there).
        /// </summary>
        protected override IModuleCatalog CreateModuleCatalog()
        {
            return new DirectoryModuleCatalog { ModulePath = @".\Modules" };
        }

        /// <summary>
        /// The shell's own module comes first: the others rest on what it registers.
        /// </summary>
        protected override void ConfigureModuleCatalog()
        {
            ((ModuleCatalog)ModuleCatalog).AddModule(typeof(CoreModule));
        }

        protected override System.Windows.DependencyObject CreateShell()
        {
            // ServiceLocator.Current is already set over this same container during container
            // setup, so MainWindow's dependencies come from the registrations made there.
            MainWindow shell = ServiceLocator.Current.GetInstance<MainWindow>();
            // The one window instance is registered twice: as a Window under the name
            // "MainWindow", and as the IMainWindowService, which MainWindow therefore implements.
            Container.RegisterInstance<System.Windows.Window>("MainWindow", shell);
            Container.RegisterInstance<IMainWindowService>(shell);
            return shell;
        }

        protected override void InitializeShell()
        {
            // The protection check runs before the window is shown; if it throws, the window is
            // never made the application's main window or shown.
            CheckProtectedConfigurationProvider(System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None));
            System.Windows.Application.Current.MainWindow = Shell as System.Windows.Window;
            System.Windows.Application.Current.MainWindow.Show();
        }

        protected override void ConfigureContainer()
        {
            // Registered first and as a singleton, because the data directory step below and
            // registerInstallation both resolve it and must see the same settings.
            Container.RegisterType<ILocalSettingsManager, Grassland.Business.GrasslandLocalSettingsManager>(new ContainerControlledLifetimeManager());
            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
            // The "DataDirectory" slot of the application domain is the value ADO.NET substitutes
            // for |DataDirectory| in connection strings. It is filled only when nothing has set it
            // yet, and the configured folder is created if it is missing. An empty
            // CurrentDataFolder skips folder creation but is still stored.
            if (dataDirectory == null)
            {
                ILocalSettingsManager localSettings = Container.Resolve<ILocalSettingsManager>();
                if (!String.IsNullOrEmpty(localSettings.CurrentDataFolder) && !System.IO.Directory.Exists(localSettings.CurrentDataFolder))
                {
                    System.IO.Directory.CreateDirectory(localSettings.CurrentDataFolder);
                }
                AppDomain.CurrentDomain.SetData("DataDirectory", localSettings.CurrentDataFolder);
            }

            #region org logic

            // Registered as an instance before GrasslandDocumentViewManager is resolved below,
            // because that class subscribes to events in its constructor and must get this same
            // aggregator.
            EventAggregator eventAggregator = new EventAggregator();
            Container.RegisterInstance<IEventAggregator>(eventAggregator);

            // Setting the locator now lets CreateShell, and anything resolved during the rest of
            // setup, use ServiceLocator.Current. Prism's own service-locator step later points it
            // at the IServiceLocator registered at the end of this method.
            UnityServiceLocatorAdapter locator = new UnityServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);

            // The branch taken inside decides which service, data context and guard types every
            // later resolve gets.
            registerInstallation(Container.Resolve<ILocalSettingsManager>());

            Container.RegisterType<IGrasslandAuditService, Grassland.Services.GrasslandAuditService>();
            // The support screen's contact and the mail it sends (SupportViewModel, GrasslandSupportService).
            Container.RegisterType<ISupportContactService, GrasslandSupportContactService>()
                .RegisterType<IEmailGrasslandService, EmailGrasslandService>();
            Container.RegisterType<Grassland.Foundation.ILicenseManager, PortableLicenseManager>( new ContainerControlledLifetimeManager());
            Container.RegisterType<Grassland.Foundation.IConfigurationManager, Grassland.Business.GrasslandConfigurationManager>(new ContainerControlledLifetimeManager());
            // Both objects come from Enterprise Library's own container and are registered as
            // instances so Unity can inject them, for example into the ExceptionManager property
            // of the document view manager resolved next.
            ValidatorFactory validateFactory = EnterpriseLibraryContainer.Current.GetInstance<ValidatorFactory>();
            Container.RegisterInstance<ValidatorFactory>(validateFactory);
            ExceptionManager exceptionManager = EnterpriseLibraryContainer.Current.GetInstance<ExceptionManager>();
            Container.RegisterInstance<ExceptionManager>(exceptionManager);
            // Resolved once, so its event subscriptions are made now, and that same object is kept
            // as the single IDocumentViewManager.
            GrasslandDocumentViewManager documentviewManager = Container.Resolve<GrasslandDocumentViewManager>();
            Container.RegisterInstance<IDocumentViewManager>(documentviewManager, new ContainerControlledLifetimeManager());

            Container.RegisterType<Grassland.Applications.GrasslandEntityNavigationService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<Grassland.Foundation.IEntityNavigationService, Grassland.Applications.GrasslandEntityNavigationService>(new ContainerControlledLifetimeManager());
            Container.RegisterType<MainTabService>(new ContainerControlledLifetimeManager());
            // RuntimeStorage, NavigationInterceptor and ExtensionRegistry are built now and
            // registered as instances, so every later resolve returns these objects.
            RuntimeStorage runtimeStorage = Container.Resolve<RuntimeStorage>();
            Container.RegisterInstance<Grassland.Foundation.IRuntimeStorage>(runtimeStorage);

            var interceptor = Container.Resolve<NavigationInterceptor>();
            Container.RegisterInstance(typeof(NavigationInterceptor), interceptor, new ContainerControlledLifetimeManager());

            ExtensionRegistry extensionRegistry = Container.Resolve<ExtensionRegistry>();
            Container.RegisterInstance(typeof(ExtensionRegistry), extensionRegistry, new ContainerControlledLifetimeManager());

            #endregion
            // From here the method makes Prism's default registrations. RegisterTypeIfMissing
            // registers a type only when the container has none for it yet, and its last argument
            // asks for a singleton.
            Logger.Log("Adding Default Configuration", Category.Debug, Priority.Low);
            Container.AddNewExtension<UnityBootstrapperExtension>();
            Container.RegisterInstance<ILoggerFacade>(Logger);
            Container.RegisterInstance<IModuleCatalog>(ModuleCatalog);
            RegisterTypeIfMissing(typeof(IServiceLocator), typeof(UnityServiceLocatorAdapter), true);
            RegisterTypeIfMissing(typeof(IModuleInitializer), typeof(ModuleInitializer), true);
            RegisterTypeIfMissing(typeof(IModuleManager), typeof(ModuleManager), true);
            RegisterTypeIfMissing(typeof(RegionAdapterMappings), typeof(RegionAdapterMappings), true);
            RegisterTypeIfMissing(typeof(IRegionManager), typeof(Microsoft.Practices.Prism.Regions.RegionManager), true);
            RegisterTypeIfMissing(typeof(IEventAggregator), typeof(EventAggregator), true);
            RegisterTypeIfMissing(typeof(IRegionViewRegistry), typeof(GrasslandRegionViewRegistry), true);
            RegisterTypeIfMissing(typeof(IRegionBehaviorFactory), typeof(Microsoft.Practices.Prism.Regions.RegionBehaviorFactory), true);
            // The journal entry, journal and navigation service are not singletons, so each
            // resolve builds a new one.
            RegisterTypeIfMissing(typeof(IRegionNavigationJournalEntry), typeof(RegionNavigationJournalEntry), false);
            RegisterTypeIfMissing(typeof(IRegionNavigationJournal), typeof(RegionNavigationJournal), false);
            RegisterTypeIfMissing(typeof(IRegionNavigationService), typeof(RegionNavigationService), false);
            RegisterTypeIfMissing(typeof(IRegionNavigationContentLoader), typeof(GrasslandRegionNavigationContentLoader), true);
        }

        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            // The base call keeps Prism's standard adapters. Each added mapping lets a region be
            // declared on a menu bar, a ribbon or an Outlook-style bar, using an adapter resolved
            // from the container.
            RegionAdapterMappings mappings = base.ConfigureRegionAdapterMappings();
            mappings.RegisterMapping(typeof(Grassland.Infrastructure.MenuBar), UnityContainerHelper.TryResolve<Grassland.Infrastructure.MenuBarRegionAdapter>(Container));
            mappings.RegisterMapping(typeof(System.Windows.Controls.Ribbon.Ribbon), UnityContainerHelper.TryResolve<Grassland.Infrastructure.Utility.RibbonRegionAdapter>(Container));
            mappings.RegisterMapping(typeof(Odyssey.Controls.OutlookBar), UnityContainerHelper.TryResolve<Grassland.Infrastructure.OdysseyOutlookBarRegionAdapter>(Container));
            return mappings;
        }


        /// <summary>
        /// The services, data context and guard of this kind of install. The document generators beside
        /// the program are registered by their registry, the services beside it on a standalone or
        /// server install only; a client (an install that
        /// is not standalone) reaches the server through its WCF clients and guard, a standalone or
        /// server install reads its own database.
        /// </summary>
        private void registerInstallation(ILocalSettingsManager localSettings)
        {
            Container.Configure(x => x.AddRegistry<DocumentGeneratorRegistry>());
            // Only a client that is not standalone takes the remote path; for example, IsClient
            // true with IsStandalone true, or IsClient false, takes the local branch.
            if (localSettings.IsClient && !localSettings.IsStandalone)
            {
                // Every entity's service is the server's: the services beside the program read a local
                // database, so they are not scanned here.
                Container.RegisterType(typeof(IServiceBase<>), typeof(Grassland.Client.StandardClient<>))
                    .RegisterType(typeof(ICollectionService<>), typeof(Grassland.Client.StandardClient<>))
                    .RegisterType(typeof(IAsyncCollectionService<>), typeof(Grassland.Client.StandardClient<>))
                    .RegisterType(typeof(IAsyncServiceBase<>), typeof(Grassland.Client.StandardClient<>));
                registerGuard<Grassland.Client.GrasslandClientSecurityGuard, Grassland.Client.GrasslandClientAuthorizationProvider>();
            }
            else
            {
                Container.Configure(x => x.AddRegistry<GenericServiceRegistry>());
                // An entity without a service of its own gets the generic one, whichever generic
                // service the scan found last; one without [DataContextName] reads the enterprise data.
                Container.RegisterType(typeof(IServiceBase<>), typeof(Grassland.Services.ServiceBase<>))
                    .RegisterType(typeof(ICollectionService<>), typeof(Grassland.Services.ServiceBase<>))
                    .RegisterType(typeof(IAsyncCollectionService<>), typeof(Grassland.Services.ServiceBase<>))
                    .RegisterType(typeof(IAsyncServiceBase<>), typeof(Grassland.Services.ServiceBase<>));
                // Resolving IGrasslandDataContext by the name "Data" gives GrasslandDataContext;
                // resolving it without a name gives EnterpriseContext.
                Container.RegisterType<IGrasslandDataContext, Grassland.Domain.GrasslandDataContext>("Data")
                    .RegisterType<IGrasslandDataContext, Grassland.Enterprise.Domain.EnterpriseContext>();
                registerGuard<Grassland.Security.GrasslandSecurityGuard, Grassland.Security.GrasslandAuthorizationProvider>();
            }
        }

        /// <summary>One guard answers as security guard and as authentication manager.</summary>
        private void registerGuard<TGuard, TAuthorizationProvider>()
            where TGuard : IGrasslandSecurityGuard, IGrasslandAuthenticationManager
            where TAuthorizationProvider : Microsoft.Practices.EnterpriseLibrary.Security.IAuthorizationProvider
        {
            // The guard type is a singleton and both guard interfaces map to it; the authorization
            // provider is its own singleton.
            Container.RegisterType<TGuard>(new ContainerControlledLifetimeManager())
                .RegisterType<IGrasslandSecurityGuard, TGuard>()
                .RegisterType<IGrasslandAuthenticationManager, TGuard>()
                .RegisterType<Microsoft.Practices.EnterpriseLibrary.Security.IAuthorizationProvider, TAuthorizationProvider>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Reads the "configProtectedData" section and compares the first provider's type string by
        /// exact, case-sensitive match. Any difference, even in spacing or in the assembly name,
        /// throws and ends startup.
        /// </summary>
        private static void CheckProtectedConfigurationProvider(System.Configuration.Configuration config)
        {
            var sect = (System.Configuration.ProtectedConfigurationSection)config.GetSection("configProtectedData");
            if (sect.Providers[0].Type != "Grassland.Security.GrasslandProtectedConfigurationProvider, Grassland.Security")
                throw new ApplicationException("Configuration file is tampered.");
        }
    }
}
