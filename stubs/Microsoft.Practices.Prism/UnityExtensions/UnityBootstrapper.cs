// Stand-in for Prism 4 (Microsoft.Practices.Prism.UnityExtensions): UnityBootstrapper, which starts
// a Prism application. Run creates, in this order, the logger, the module catalog, the Unity
// container and its registrations, the service locator, the region adapter mappings and the
// default region behaviours, then the shell (given the region manager, so its regions are made)
// and finally initializes the modules.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    public abstract class UnityBootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        public IUnityContainer Container { get; protected set; }

        /// <summary>
        /// Prism 4 also offers Run(bool) to skip the default registrations, and it calls
        /// RegisterFrameworkExceptionTypes before creating the shell; this stub has neither, so the
        /// defaults are always registered.
        /// </summary>
        public void Run()
        {
            Logger = CreateLogger() ?? throw new InvalidOperationException("CreateLogger returned null.");
            Logger.Log("Logger was created.", Category.Debug, Priority.Low);

            ModuleCatalog = CreateModuleCatalog() ?? throw new InvalidOperationException("CreateModuleCatalog returned null.");
            ConfigureModuleCatalog();

            Container = CreateContainer() ?? throw new InvalidOperationException("CreateContainer returned null.");
            ConfigureContainer();
            ConfigureServiceLocator();

            ConfigureRegionAdapterMappings();
            ConfigureDefaultRegionBehaviors();

            Logger.Log("Creating the shell.", Category.Debug, Priority.Low);
            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell();
            }

            if (Container.IsRegistered(typeof(IModuleManager)))
            {
                Logger.Log("Initializing modules.", Category.Debug, Priority.Low);
                InitializeModules();
            }
            Logger.Log("Bootstrapper sequence completed.", Category.Debug, Priority.Low);
        }

        protected virtual ILoggerFacade CreateLogger() => new TextLogger();

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

        protected virtual void ConfigureModuleCatalog() { }

        protected virtual IUnityContainer CreateContainer() => new UnityContainer();

        /// <summary>Registers the logger, the catalog and Prism's services, each unless the application registered it already.</summary>
        protected virtual void ConfigureContainer()
        {
            Container.AddNewExtension<UnityBootstrapperExtension>();
            Container.RegisterInstance<ILoggerFacade>(Logger);
            Container.RegisterInstance<IModuleCatalog>(ModuleCatalog);
            RegisterTypeIfMissing(typeof(IServiceLocator), typeof(UnityServiceLocatorAdapter), true);
            RegisterTypeIfMissing(typeof(IModuleInitializer), typeof(ModuleInitializer), true);
            RegisterTypeIfMissing(typeof(IModuleManager), typeof(ModuleManager), true);
            RegisterTypeIfMissing(typeof(RegionAdapterMappings), typeof(RegionAdapterMappings), true);
            RegisterTypeIfMissing(typeof(IRegionManager), typeof(RegionManager), true);
            RegisterTypeIfMissing(typeof(IEventAggregator), typeof(EventAggregator), true);
            RegisterTypeIfMissing(typeof(IRegionViewRegistry), typeof(RegionViewRegistry), true);
            RegisterTypeIfMissing(typeof(IRegionBehaviorFactory), typeof(RegionBehaviorFactory), true);
            RegisterTypeIfMissing(typeof(IRegionNavigationJournalEntry), typeof(RegionNavigationJournalEntry), false);
            RegisterTypeIfMissing(typeof(IRegionNavigationJournal), typeof(RegionNavigationJournal), false);
            RegisterTypeIfMissing(typeof(IRegionNavigationService), typeof(RegionNavigationService), false);
            RegisterTypeIfMissing(typeof(IRegionNavigationContentLoader), typeof(RegionNavigationContentLoader), true);
        }

        protected virtual void ConfigureServiceLocator()
        {
            ServiceLocator.SetLocatorProvider(() => Container.Resolve<IServiceLocator>());
        }

        /// <summary>Maps Selector, ItemsControl and ContentControl (and the controls derived from them) to their adapters.</summary>
        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
            mappings.RegisterMapping(typeof(Selector), ServiceLocator.Current.GetInstance<SelectorRegionAdapter>());
            mappings.RegisterMapping(typeof(ItemsControl), ServiceLocator.Current.GetInstance<ItemsControlRegionAdapter>());
            mappings.RegisterMapping(typeof(ContentControl), ServiceLocator.Current.GetInstance<ContentControlRegionAdapter>());
            return mappings;
        }

        protected virtual IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            var factory = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
            // Only AutoPopulate is added in this stub, whereas Prism 4 also adds several default
            // behaviours such as BindRegionContext, RegionActiveAware, SyncRegionContextWithHost
            // and RegionManagerRegistration.
            factory.AddIfMissing(AutoPopulateRegionBehavior.BehaviorKey, typeof(AutoPopulateRegionBehavior));
            return factory;
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell() { }

        protected virtual void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }

        /// <summary>Registers <paramref name="toType"/> for <paramref name="fromType"/> unless something is registered for it already.</summary>
        protected void RegisterTypeIfMissing(Type fromType, Type toType, bool registerAsSingleton)
        {
            if (fromType == null) throw new ArgumentNullException(nameof(fromType));
            if (toType == null) throw new ArgumentNullException(nameof(toType));
            if (Container.IsRegistered(fromType))
                Logger.Log("Type " + fromType.Name + " was already registered by the application; skipping.", Category.Debug, Priority.Low);
            else if (registerAsSingleton)
                Container.RegisterType(fromType, toType, new ContainerControlledLifetimeManager());
            else
                Container.RegisterType(fromType, toType);
        }
    }
}
