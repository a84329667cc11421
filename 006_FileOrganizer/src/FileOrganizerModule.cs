/*
 * Sets up the FileOrganizer module when Prism calls Initialize: it registers the AutoMapper
 * profile, the navigable views and the menu views, and creates the long-lived managers. Each
 * manager is resolved once and then registered as a container-controlled instance, so every later
 * Resolve of that type returns the same object. The ribbon shortcut is added only on a client, and
 * the cloud assist manager only when the configuration enables it. The private methods connect to
 * active remote servers and hide menu views when the menu is disabled.
 */
namespace FileOrganizer
{
    using AutoMapper;
    using FileOrganizer.Applications;
    using FileOrganizer.Common;
    using FileOrganizer.Domains;
    using FileOrganizer.Domains.DTO;
    using Grassland;
    using Grassland.Applications;
    using Grassland.Foundation;
    using Grassland.Infrastructure;
    using Grassland.Infrastructure.Navigation;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;
    using QuickConverter;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    public class FileOrganizerModule : IModule
    {
        #region Public Fields
        [Dependency]
        public IRegionManager RegionManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public IRuntimeStorage RuntimeStorage { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        #endregion
        /// <summary>
        /// These four properties are set by Initialize rather than by injection, and stay null
        /// until it has run.
        /// </summary>
        public PushManager PushManager { get; set; }
        public UserManager UserManager { get; set; }
        public DiscoveryManager DiscoveryManager { get; set; }
        public ConnectionManager ConnectionManager { get; set; }

        public void Initialize()
        {
            Mapper.AddProfile<FileOrganizerProfile>();

            // Resolving and then registering the same instance makes it the one shared instance
            // for later resolves.
            var mainV = Container.Resolve<PortalShortcutNavigationManager>();
            Container.RegisterInstance<PortalShortcutNavigationManager>(mainV, new ContainerControlledLifetimeManager());

            // Each view is registered under its type name, so navigation can resolve it from that
            // string.
            Container.RegisterType<object, OpenModeV>(typeof(OpenModeV).Name);
            Container.RegisterType<object, TransferModeV>(typeof(TransferModeV).Name);

            // The five menu views are added to OutlookMenuRegion in this order.
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(GatewayMenuV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(ExplorerMenuV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(SetupMenuV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(AuditLogMenuV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(UserGroupMenuV));

            // On a server install no main tab exists, so the shortcut group is added only on a
            // client.
            if (!LocalSettingsManager.IsServer)
            {
                MainTabService mainTabService = Container.Resolve<MainTabService>();
                mainTabService.RibbonGroups.Add(Container.Resolve<MainTabShortcutV>());
            }


            this.UserManager = Container.Resolve<UserManager>();
            Container.RegisterInstance<UserManager>(this.UserManager, new ContainerControlledLifetimeManager());

            this.PushManager = Container.Resolve<PushManager>();
            Container.RegisterInstance<PushManager>(this.PushManager, new ContainerControlledLifetimeManager());

            this.DiscoveryManager = Container.Resolve<DiscoveryManager>();
            Container.RegisterInstance<DiscoveryManager>(this.DiscoveryManager, new ContainerControlledLifetimeManager());
            // Started only after registration, so anything that resolves DiscoveryManager from now
            // on gets the running instance.
            this.DiscoveryManager.Start();

            this.ConnectionManager = Container.Resolve<ConnectionManager>();
            Container.RegisterInstance<ConnectionManager>(this.ConnectionManager, new ContainerControlledLifetimeManager());

            // Lets QuickConverter expressions refer to types in the namespaces of object and
            // Visibility.
            EquationTokenizer.AddNamespace(typeof(object));
            EquationTokenizer.AddNamespace(typeof(Visibility));

            // Read through a freshly resolved IConfigurationManager; when CloudAssist.Enable is
            // false, no CloudAssistManager is registered and no key is retrieved.
            if (Container.Resolve<IConfigurationManager>().Set<NorrilorConfiguration>().Get(x => x.CloudAssist.Enable))
            {
                CloudAssistManager assistManager = Container.Resolve<CloudAssistManager>();
                Container.RegisterInstance<CloudAssistManager>(assistManager, new ContainerControlledLifetimeManager());
                assistManager.RetrieveKey();
            }

            var expManager = Container.Resolve<ExplorerDropManager>();
            Container.RegisterInstance<ExplorerDropManager>(expManager, new ContainerControlledLifetimeManager());

            var webMon = Container.Resolve<WebAccessMonitor>();
            Container.RegisterInstance<WebAccessMonitor>(webMon, new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Builds one proxy per active server connection and keys it by ServerName in the
        /// dictionary stored as Proxies; a duplicate ServerName makes Dictionary.Add throw. Login
        /// and the gateway fetch run on a background task. The continuation runs on the calling
        /// synchronization context, so the event, the RemoteGateways entry and the info message
        /// happen on that thread.
        /// </summary>
        private void loadRemoteGateway()
        {
            var proxies = Container.Resolve<IServiceBase<ServerConnection>>().GetCollection();

            IRuntimeStorage storage = Container.Resolve<IRuntimeStorage>();

            var proxiesByServer = new Dictionary<string, RemoteServerProxy>();
            storage.Configure<Dictionary<string, RemoteServerProxy>>("Proxies", proxiesByServer);
            foreach (var server in proxies.Where(x => x.Status == ConnectionStatus.Active))
            {
                RemoteServerProxy proxy = new RemoteServerProxy(server.IPAddress);
                proxy.Container = this.Container;


                proxiesByServer.Add(server.ServerName, proxy);

                var gatewaysTask = Task.Factory.StartNew(() =>
                {
                    proxy.Login(server.Username, server.Password);

                    var gatewayClient = proxy.RetrieveClient<ConfigurationDTO>();
                    var gateways = gatewayClient.GetCollection();
                    // Stamps each gateway with the name of the server it came from.
                    gateways.ToList().ForEach(x =>
                    {
                        x.ServerName = server.ServerName;
                    });
                    return gateways;
                });

                gatewaysTask.ContinueWith(x =>
                {
                    // A failed login or fetch leaves the task faulted, so nothing is published or
                    // stored for that server.
                    if (x.IsCompleted && x.Exception == null)
                    {
                        EventService.GetEvent<ServerGatewayAddedEvent>().Publish(x.Result.ToList());
                        RuntimeStorage.Configure<List<ConfigurationDTO>>("RemoteGateways", x.Result.ToList());
                        // The info message appears only when the server returned at least one
                        // gateway.
                        if (x.Result.ToList().Count > 0)
                        {
                            InteractionService.Info("Connected to Remote Gateways:" + server.ServerName);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
        /// <summary>
        /// When EnableMenu is false, collapses the first MenuV among newly added views. Removals
        /// and resets are ignored.
        /// </summary>
        private void Views_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!ConfigurationManager.Set<NorrilorConfiguration>().Get(x => x.EnableMenu))
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    if (e.NewItems != null)
                    {
                        if (e.NewItems.OfType<MenuV>().Any())
                        {
                            e.NewItems.OfType<MenuV>().First().Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }
    }
}
