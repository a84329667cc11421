/*
 * Sets up the ObsaLin module when the Prism host initializes it, in three steps. First it maps
 * each domain entity's service interfaces onto one concrete service class per entity, so a request
 * for any sync, async or collection service of, say, Invoice yields an InvoiceService. Next it
 * adds a fixed set of menu-bar views to OutlookMenuRegion. Last it resolves the tax charge
 * processor and gives it settings read from configuration. Unity fills the four [Dependency]
 * properties before Initialize runs, and Initialize uses all of them.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;
using Velvolor.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Events;
using ObsaLin.Services;
using Velvolor.Foundation;
using Velvolor.Enterprise.Domain;
using ObsaLin.Common;
using Velvolor.Domain;
using Velvolor.Enterprise.Domain.DTO;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Prism creates this module through the Unity container, which is how the [Dependency]
    /// properties get filled by property injection.
    /// </summary>
    public class ObsaLinModule: IModule
    {
        [Dependency]
        public IRegionManager RegionManager { get; set; }

        [Dependency]
        public VelvolorNavigationService NavigationService { get; set; }

        /// <summary>
        /// The container both receives the service registrations and resolves the tax processor at
        /// the end of Initialize.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IEventAggregator EventService { get; set; }
        
        public void Initialize()
        {
            // RegisterType without a lifetime manager makes a transient mapping, so each resolve
            // of these interfaces builds a new service instance. Registering the same interface a
            // second time replaces the earlier mapping. InvoiceService also serves the
            // InvoiceListItem collection interfaces.
            Container.RegisterType<IServiceBase<Receipt>, ReceiptService>()
                    .RegisterType<ICollectionService<Receipt>, ReceiptService>()
                    .RegisterType<IAsyncCollectionService<Receipt>, ReceiptService>()
                    .RegisterType<IAsyncServiceBase<Customer>, CustomerService>()
                    .RegisterType<IServiceBase<Customer>, CustomerService>()
                    .RegisterType<ICollectionService<Customer>, CustomerService>()
                    .RegisterType<IAsyncCollectionService<Customer>, CustomerService>()
                    .RegisterType<IServiceBase<Product>, ProductService>()
                    .RegisterType<ICollectionService<Product>, ProductService>()
                    .RegisterType<IAsyncCollectionService<Product>, ProductService>()
                    .RegisterType<IAsyncServiceBase<Product>, ProductService>()
                    .RegisterType<IServiceBase<Quotation>, QuotationService>()
                    .RegisterType<ICollectionService<Quotation>, QuotationService>()
                    .RegisterType<IAsyncCollectionService<Quotation>, QuotationService>()
                    .RegisterType<IAsyncServiceBase<Quotation>, QuotationService>()
                    .RegisterType<IDeliveryNoteService, DeliveryNoteService>()
                    .RegisterType<IServiceBase<DeliveryNote>, DeliveryNoteService>()
                    .RegisterType<ICollectionService<DeliveryNote>, DeliveryNoteService>()
                    .RegisterType<IAsyncCollectionService<DeliveryNote>, DeliveryNoteService>()
                    .RegisterType<IDeliveryNoteStockService, DeliveryNoteService>()
                    .RegisterType<ICollectionService<DeliveryNote>, DeliveryNoteService>()
                    .RegisterType<IServiceBase<Invoice>, InvoiceService>()
                    .RegisterType<ICollectionService<Invoice>, InvoiceService>()
                    .RegisterType<IAsyncCollectionService<Invoice>, InvoiceService>()
                    .RegisterType<IAsyncServiceBase<Invoice>, InvoiceService>()
                    .RegisterType<ICollectionService<InvoiceListItem>, InvoiceService>()
                    .RegisterType<IAsyncCollectionService<InvoiceListItem>, InvoiceService>()
                    .RegisterType<IServiceBase<CompanyProfile>,CompanyProfileService>()
                    .RegisterType<ICollectionService<CompanyProfile>,CompanyProfileService>()
                    .RegisterType<IAsyncCollectionService<CompanyProfile>,CompanyProfileService>()
                    .RegisterType<IServiceBase<CreditNote>, CreditNoteService>()
                    .RegisterType<ICollectionService<CreditNote>, CreditNoteService>()
                    .RegisterType<IAsyncCollectionService<CreditNote>, CreditNoteService>()
                    .RegisterType<IAsyncServiceBase<CreditNote>, CreditNoteService>()
                    .RegisterType<IServiceBase<EmailTemplate>,EmailTemplateService>()
                    .RegisterType<ICollectionService<EmailTemplate>, EmailTemplateService>()
                    .RegisterType<IServiceBase<PaymentTerm>, PaymentTermService>()
                    .RegisterType<ICollectionService<PaymentTerm>, PaymentTermService>()
                    .RegisterType<IServiceBase<InterestEntity>, InterestEntityService>();

            // The region adds views registered this way in the order they are registered here,
            // from StartHereBarV through SettingsBarV.
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(StartHereBarV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(DashboardBarV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(QuotationBarV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(InvoiceBarV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(PaymentBarV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(CustomerBarV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(ProductBarV))
                .RegisterViewWithRegion("OutlookMenuRegion", typeof(SettingsBarV));

            // The processor is resolved only after all the registrations above, and it gets its
            // settings through SetSettings rather than at construction.
            var processor = Container.Resolve<VelvolorTaxChargeProcessor>();
            // The settings are read from the configuration entry named TaxChargeSettings.
            var settings = Container.Resolve<IConfigurationManager>().GetConfiguration<TaxChargeSettings>("TaxChargeSettings");
            processor.SetSettings(settings);
        }
    }
}
