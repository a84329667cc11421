/*
 * Unless this is a client-only install, turns this process into the file organizer server.
 * Initialize first registers the data context and domain services in the main container, then
 * opens the hosts over a child container. A failure while opening is logged rather than thrown,
 * and the generic service fallbacks are registered last in every case. Dispose closes the hosts.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Client;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Host;
using Grassland.Services;
using FileOrganizer.Services;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Windows;

namespace FileOrganizer
{
    /// <summary>
    /// Hosts the local security, standard, extended and stream services, all sharing one child container
    /// and one authentication manager.
    /// </summary>
    public class ServerModule : IModule
    {
        private UnityServiceHost securityServiceHost;
        private UnityServiceHost standardServiceHost;
        private UnityServiceHost extendedServiceHost;
        private UnityServiceHost streamServiceHost;

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }
        public void Initialize()
        {
            // A client install reaches the server's services instead (the bootstrapper's own branch).
            var localSettings = Container.Resolve<ILocalSettingsManager>();
            // A standalone client still passes this check and hosts the services itself.
            if (localSettings.IsClient && !localSettings.IsStandalone) return;

            Container.RegisterType<IFileManager, FileManager>();

            // The gateway data lives in FileOrganizerContext, which its entities name; the services
            // of its entities and DTOs.
            Container.RegisterType<IGrasslandDataContext, FileOrganizerContext>("FileOrganizerData");
            // Registered on the parent, so the child container used by the hosts resolves these
            // too. These closed registrations take precedence over the open generic ServiceBase<>
            // mapping added in finally.
            Container.RegisterType<IServiceBase<FileOrganizerConfiguration>, FileOrganizerConfigurationService>()
                .RegisterType<IServiceBase<AuditLog>, AuditLogService>()
                .RegisterType<IServiceBase<UserGroup>, UserGroupService>()
                .RegisterType<IServiceBase<ConfigurationDTO>, ConfigurationDTOService>()
                .RegisterType<ICollectionService<ConfigurationDTO>, ConfigurationDTOService>()
                .RegisterType<IServiceBase<AccessControlDTO>, AccessControlDTOService>()
                .RegisterType<IServiceBase<NotificationControlDTO>, NotificationControlDTOService>()
                .RegisterType<IServiceBase<VersionControlDTO>, VersionControlDTOService>()
                .RegisterType<IServiceBase<GatewayExploreDTO>, GatewayExplorerDTOService>()
                .RegisterType<IServiceBase<FileInfoDTO>, FileInfoDTOService>()
                .RegisterType<IServiceBase<ReferenceSuggestionDTO>, ReferenceSuggestionDTOService>()
                .RegisterType<IServiceBase<UserGroupSearchItem>, UserGroupSearchService>();

            // Instances registered here stay out of the main container, so the authentication
            // manager is visible only to the hosted services.
            var childContainer = Container.CreateChildContainer();

            // One object is registered under two interfaces, so code resolving either interface
            // sees the same authentication state.
            var authenticationManager = new GrasslandServiceAuthenticationManager();
            childContainer.RegisterInstance<IGrasslandAuthenticationManager>(authenticationManager)
                .RegisterInstance<IServiceAuthenticationManager>(authenticationManager)
                .RegisterType<GrasslandAuditService>(new PerResolveLifetimeManager())
                .RegisterType<IServiceResourceManager, ServiceResourceManager>(new ContainerControlledLifetimeManager());

            // Hosts open in sequence. If one throws, the hosts after it are not created, while
            // those before it stay open.
            try
            {
                securityServiceHost = new UnityServiceHost(typeof(SecurityCenter));
                securityServiceHost.Container = childContainer;
                securityServiceHost.Open();

                standardServiceHost = new UnityServiceHost(typeof(GrasslandStandardService));
                standardServiceHost.Container = childContainer;
                standardServiceHost.Open();

                extendedServiceHost = new UnityServiceHost(typeof(SystemExtendedService));
                extendedServiceHost.Container = childContainer;
                extendedServiceHost.Open();

                streamServiceHost = new UnityServiceHost(typeof(GrasslandStreamService));
                streamServiceHost.Container = childContainer;
                streamServiceHost.Open();
            }
            catch (Exception exception)
            {
                // Logged under the Error category and not rethrown, so module initialization
                // carries on.
                Logger.Write(exception.ToString(), "Error");
            }
            finally
            {
                // Registered whether or not every host opened.
                Container.RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>))
                .RegisterType(typeof(ICollectionService<>), typeof(ServiceBase<>))
                .RegisterType(typeof(IAsyncCollectionService<>), typeof(ServiceBase<>))
                .RegisterType(typeof(IAsyncServiceBase<>), typeof(ServiceBase<>));

                // Maps the stream service interface to the in-process implementation in the main
                // container.
                Container.RegisterType<IGrasslandStreamService, GrasslandStreamService>();
            }
        }

        /// <summary>
        /// Closes the hosts in the same order they were opened.
        /// </summary>
        public void Dispose()
        {
            securityServiceHost.Close();
            standardServiceHost.Close();
            extendedServiceHost.Close();
            streamServiceHost.Close();
        }
    }
}
