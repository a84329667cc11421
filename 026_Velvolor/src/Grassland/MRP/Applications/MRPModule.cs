/*
 * Sets up the MRP area of the application when Prism initializes the module, using dependencies
 * that Unity injects through the [Dependency] properties. Initialize first maps the MRP service
 * interfaces to implementations in the container. It then adds eight menu views to the
 * "OutlookMenuRegion" region. Last, it maps five entity type names to the views that display them.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Grassland.MRP.Client;
using Grassland.MRP.Common;
using Grassland.MRP.Services;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;



namespace Grassland.MRP.Applications
{
    public class MRPModule : IModule
    {
        [Dependency]
        public IRegionManager RegionManager { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IEventAggregator EventService { get; set; }
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }
        public void Initialize()
        {
            // The services are registered before any view is registered, so a view or view model
            // that depends on these interfaces finds a mapping when it is resolved.
            registerServices();

            // All the menu views share the one region, and each chained call registers one more
            // view with it.
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(MaterialMenuV))
                    .RegisterViewWithRegion("OutlookMenuRegion", typeof(BOMMenuV))
                    .RegisterViewWithRegion("OutlookMenuRegion", typeof(WorkOrderMenuV))
                    .RegisterViewWithRegion("OutlookMenuRegion", typeof(WorkOrderRequestMenuV))
                    .RegisterViewWithRegion("OutlookMenuRegion", typeof(MINMenuV))
                    .RegisterViewWithRegion("OutlookMenuRegion", typeof(MRNMenuV))
                    .RegisterViewWithRegion("OutlookMenuRegion", typeof(IMINMenuV))
                    .RegisterViewWithRegion("OutlookMenuRegion", typeof(WorkSheetMenuV));


            // Each key is an entity type name paired with the view that shows that entity, and
            // Register returns the service, which allows the calls to chain.
            Container.Resolve<GrasslandEntityNavigationService>()
                .Register("BillOfMaterial", typeof(BOMV))
                .Register("WorkOrder", typeof(WorkOrderV))
                .Register("MaterialIssueNote", typeof(MINV))
                .Register("IndirectMaterialIssueNote", typeof(IMINV))
                .Register("MaterialReturnNote", typeof(MRNV));
        }

        /// <summary>
        /// The services the MRP screens ask for by their 027 interfaces: a client install reaches
        /// the server through 039's proxies, a standalone or server install answers with 028's
        /// services on its own database.
        /// </summary>
        private void registerServices()
        {
            // Proxies are used only when both conditions hold. For example, IsClient true with
            // IsStandalone true takes the else branch, as does IsClient false, and both of those
            // register the local services.
            if (LocalSettingsManager.IsClient && !LocalSettingsManager.IsStandalone)
                Container.RegisterType<IMaterialIssueNoteService, MaterialIssueNoteProxy>()
                    .RegisterType<IMaterialReturnNoteService, MaterialReturnNoteProxy>()
                    .RegisterType<IIndirectMaterialIssueNoteService, IndirectMaterialIssueNoteProxy>()
                    .RegisterType<IWorkSheetService, WorkSheetProxy>();
            else
                Container.RegisterType<IMaterialIssueNoteService, MaterialIssueNoteService>()
                    .RegisterType<IMaterialReturnNoteService, MaterialReturnNoteService>()
                    .RegisterType<IIndirectMaterialIssueNoteService, IndirectMaterialIssueNoteService>()
                    .RegisterType<IWorkSheetService, WorkSheetService>();
        }
    }

}
