/*
 * Prism module that, in Initialize, registers the ERP data context and the stock-document services
 * in Unity, adds four menu views to OutlookMenuRegion, and pairs domain entity types with their
 * view types in the entity navigation service. Which set of stock services gets registered depends
 * on LocalSettingsManager: the proxies only when the settings report a client that is not
 * standalone, and the local services otherwise. Initialize uses the [Dependency] properties, so
 * Unity must fill them first. Two Performance log entries mark the start and end of the work.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using GarbeZo.Client;
using GarbeZo.Common;
using GarbeZo.Services;

namespace GarbeZo.Applications
{
    public class GarbeZoModule : IModule
    {
        /// <summary>
        /// Unity fills [Dependency] properties when it builds the module, and Prism calls
        /// Initialize after that, so Container, RegionManager and LocalSettingsManager are set by
        /// the time Initialize runs.
        /// </summary>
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
            Logger.Write("Start ERP Module", "Performance");
            // The ERP services (023) read their data through the context named "GarbeZoData".
            Container.RegisterType<IGrasslandDataContext, EnterpriseContext>("GarbeZoData");
            // The stock documents' action views' services: on a client 038's proxies, else 023's services.
            if (LocalSettingsManager.IsClient && !LocalSettingsManager.IsStandalone)
                Container.RegisterType<IExtraStockIssueService, StockIssueProxy>()
                    .RegisterType<IExtraStockReceiveService, StockReceiveProxy>()
                    .RegisterType<IExtraStockTransferService, StockTransferProxy>();
            else
                Container.RegisterType<IExtraStockIssueService, StockIssueService>()
                    .RegisterType<IExtraStockReceiveService, StockReceiveService>()
                    .RegisterType<IExtraStockTransferService, StockTransferService>();
            
            // Each call adds one menu view type to the same region, and Prism creates the view
            // when that region appears.
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(ExpenseMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(PurchaseMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(PurchaseInvoiceMenuV));            
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(StockMenuV));
            // This service is resolved from the container rather than taken from the injected
            // NavigationService property. Each Register returns an object that takes the next
            // Register, and the chain pairs nine entity types with their views.
            var navigationService = Container.Resolve<GrasslandEntityNavigationService>();
            navigationService.Register(typeof (StockReceive), typeof (StockReceiveV))
                .Register(typeof(StockIssue), typeof(StockIssueV))
                .Register(typeof (GoodsReceivedNote), typeof (GoodsReceivedNoteV))
                .Register(typeof (PurchaseOrder), typeof (PurchaseOrderV))
                .Register(typeof (PurchaseInvoice), typeof (PurchaseInvoiceV))
                .Register(typeof (Payment), typeof (PaymentV))
                .Register(typeof (StockTransfer), typeof (StockTransferV))
                .Register(typeof (Vendor), typeof (VendorV))
                .Register(typeof (Store), typeof (StoreV));

            Logger.Write("End ERP Module", "Performance");
        }
    }
}
