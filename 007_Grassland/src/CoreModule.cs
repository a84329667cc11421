/*
 * Sets up the core shell at startup and keeps its regions in step with the security guard's log-on
 * state. Initialize registers shared services, places a DataActionView with its own scoped region
 * manager in MainRegion, hooks the guard's three events and RefreshMenuEvent, and adds MainTabV to
 * MenuRegion. Log-on adds the navigation menu and restores or recreates the data view. Log-off
 * strips the menu, the scoped and main regions, and contextual ribbon tabs. Each guard handler
 * posts its work to the captured synchronization context and ends by publishing UserChangeEvent.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Navigation;
using Grassland.Services;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Threading;

namespace Grassland
{
    public class CoreModule : IModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        private readonly IRegionManager regionManager;

        /// <summary>
        /// Captured when the module is constructed, normally on the UI thread; the guard handlers
        /// Post to it so region and view changes run there asynchronously rather than on the thread
        /// that raised the event.
        /// </summary>
        readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        public CoreModule(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public void Initialize()
        {
            Logger.Write("Start Core", "Performance");
            // ContainerControlledLifetimeManager makes the navigation and interaction services
            // single shared instances per container, while the audit service is created anew on
            // each resolve.
            Container
                .RegisterType<GrasslandNavigationService>(new ContainerControlledLifetimeManager())
                .RegisterType<IGrasslandAuditService, GrasslandAuditService>()
                .RegisterType<GrasslandInteractionService>(new ContainerControlledLifetimeManager());

            var data = Container.Resolve<DataActionView>();
            var mainRegion = regionManager.Regions["MainRegion"];
            // Passing true creates a region manager scoped to this view, which Add returns; its
            // ActionRegion and DataRegion are later reached through the "DataActionManager"
            // registration.
            var dataRegion = mainRegion.Add(data, null, true);
            Container.RegisterInstance("DataActionManager", dataRegion);
            Container.RegisterType<object, DataActionView>("DataActionView");
            // The view stays in MainRegion but inactive until a log-on activates it.
            mainRegion.Deactivate(data);

            SecurityGuard.UserLogOff += new System.Action(SecurityGuard_UserLogOff);
            SecurityGuard.UserLogOn += new System.Action(SecurityGuard_UserLogOn);
            SecurityGuard.UserChanged += new System.Action(SecurityGuard_UserChanged);

            var mainWindow = Container.Resolve<MainWindow>();
            mainWindow.ribbon.HelpPaneContent = Container.Resolve<PaneViewVM>();
            // Log in and out, account, online resources and support.
            regionManager.RegisterViewWithRegion("MenuRegion", typeof(MainTabV));

            // Every RefreshMenuEvent rebuilds the navigation menu, whatever payload it carries.
            EventService.GetEvent<RefreshMenuEvent>().Subscribe(rebuildMenu);
            Logger.Write("End Core", "Performance");
        }

        private void rebuildMenu(object item)
        {
            // SingleOrDefault expects at most one MenuV; a second one would throw
            // InvalidOperationException.
            var menu = regionManager.Regions["NavigationRegion"].Views.SingleOrDefault(x => x is MenuV);

            if (menu != null) //remove it
                regionManager.Regions["NavigationRegion"].Remove(menu);

            // Registering MenuV again places a new instance in the region, so the menu is rebuilt
            // rather than reused.
            if (!regionManager.Regions["NavigationRegion"].Views.Any(x => x is MenuV))
                regionManager.RegisterViewWithRegion("NavigationRegion", typeof(MenuV));
        }


        #region Security
        private void SecurityGuard_UserChanged()
        {
            _syncContext.Post(o =>
            {
                // Subscribers get a null payload and are only told that the user changed.
                Container.Resolve<IEventAggregator>().GetEvent<UserChangeEvent>().Publish(null);
                return;
            }, null);
        }

        private void SecurityGuard_UserLogOn()
        {
            _syncContext.Post(o =>
            {
                if (!regionManager.Regions["NavigationRegion"].Views.Any(x => x is MenuV))
                    regionManager.RegisterViewWithRegion("NavigationRegion", typeof(MenuV));

                // Activated when the view survived; otherwise a new view and a new scoped manager
                // replace the "DataActionManager" instance.
                if (!regionManager.Regions["MainRegion"].Views.OfType<DataActionView>().Any())
                {
                    var data = Container.Resolve<DataActionView>("DataActionView");
                    var dataRegion=regionManager.Regions["MainRegion"].Add(data, null, true);
                    Container.RegisterInstance("DataActionManager", dataRegion);
                }
                else
                {
                    var existing = regionManager.Regions["MainRegion"].Views.OfType<DataActionView>().First();
                    regionManager.Regions["MainRegion"].Activate(existing);
                }
                Container.Resolve<IEventAggregator>().GetEvent<UserChangeEvent>().Publish(null);
                return;
            }, null);
        }

        private void SecurityGuard_UserLogOff()
        {
            _syncContext.Post(o =>
            {
                var menu = regionManager.Regions["NavigationRegion"].Views.SingleOrDefault(x => x is MenuV);

                if (menu != null) //remove it
                    regionManager.Regions["NavigationRegion"].Remove(menu);

                // This is the scoped manager registered by Initialize or by the last log-on that
                // recreated the view; its inner regions are cleared before the view hosting them
                // leaves MainRegion.
                var dataActionManager = Container.Resolve<IRegionManager>("DataActionManager");
                var itemsInActions = dataActionManager.Regions["ActionRegion"].Views;
                // ToList copies the views first, since removing from the Views collection while
                // enumerating it would fail.
                itemsInActions.ToList().ForEach(x =>
                    dataActionManager.Regions["ActionRegion"].Remove(x));

                var itemsInData = dataActionManager.Regions["DataRegion"].Views;
                itemsInData.ToList().ForEach(x =>
                    dataActionManager.Regions["DataRegion"].Remove(x));

                // This also removes the DataActionView, so the next log-on takes the branch that
                // creates a new one.
                var itemsInMain = regionManager.Regions["MainRegion"].Views;
                itemsInMain.ToList().ForEach(x =>
                    regionManager.Regions["MainRegion"].Remove(x));

                // Only ribbon tabs that belong to a contextual tab group are removed; plain tabs
                // stay.
                var itemsInMenu = regionManager.Regions["MenuRegion"].Views.OfType<RibbonTab>().Where(x => x.ContextualTabGroup!=null).ToList();
                itemsInMenu.ForEach(x =>
                    regionManager.Regions["MenuRegion"].Remove(x));

                Container.Resolve<IEventAggregator>().GetEvent<UserChangeEvent>().Publish(null);
                return;
            }, null);
        }

        #endregion
    }
}
