/*
 * Sets up the CRM application module: it registers the data context, a single tax processor and
 * the document views, maps entity types to their views, adds the menu views to the menu region,
 * and loads the AutoMapper profile. Work that depends on the signed-in user waits for the security
 * guard's log-on event. At each log-on, the handler can replace the thread's number format with a
 * configured currency format, and it loads the default tax table's settings into the shared tax
 * processor.
 */
using AutoMapper;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace ObsaLin.Applications
{
    public class ObsaLinModule : IModule
    {
        #region IModule Members

        /// <summary>
        /// Initialize relies on Unity's property injection having set these properties before it is
        /// called.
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
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        public void Initialize()
        {
            // The start and end messages under the "Performance" category bracket the whole
            // initialization.
            Logger.Write("Start CRM Module", "Performance");

            // The CRM services (013) read their data through the context named "ObsaLinData".
            Container.RegisterType<IGrasslandDataContext, CRMContext>("ObsaLinData");
            // One tax processor: the one log-on sets up with the default tax table is the one the
            // documents' summaries (ReportSummaryProcessor) compute with.
            Container.RegisterType<GrasslandTaxChargeProcessor>(new ContainerControlledLifetimeManager());

            // These three views are resolvable as object under their own type names.
            Container.RegisterType<object, DeliveryNoteV>("DeliveryNoteV");
            Container.RegisterType<object, InvoiceV>("InvoiceV");
            Container.RegisterType<object, CreditNoteV>("CreditNoteV");
            var mapper = Container.Resolve<GrasslandEntityNavigationService>();
            // Register returns the service, which allows the chained calls; each call links an
            // entity type to the view that displays it.
            mapper.Register(typeof(DeliveryNote), typeof(DeliveryNoteV))
                 .Register(typeof(CreditNote), typeof(CreditNoteV))
                 .Register(typeof(CashBill), typeof(CashBillV))
                 .Register(typeof(SalesOrder), typeof(SalesOrderV))
                 .Register(typeof(CreditNote), typeof(CreditNoteV))
                 .Register(typeof(Invoice), typeof(InvoiceV))
                 .Register(typeof(Customer), typeof(CustomerV))
                 .Register(typeof(Quotation), typeof(QuotationV));

            // All of the menu views are registered in the same region name.
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(DashboardMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(RetailMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(SalesOrderMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(CashBillMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(QuotationMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(InvoiceMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(ReceiptMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(CustomerMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(Grassland.Enterprise.Applications.ProductMenuV));
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(SettingsMenuV));

            // Adds the CRMProfile maps to AutoMapper's static, application-wide configuration.
            Mapper.AddProfile<CRMProfile>();

            // The handler runs on each log-on, so configuration and tax data are read for the user
            // who is signed in, not at module start.
            SecurityGuard.UserLogOn += new Action(SecurityGuard_UserLogOn);

            Logger.Write("End CRM Module", "Performance");
        }

        void SecurityGuard_UserLogOn()
        {
            var config = Container.Resolve<IConfigurationManager>();

            var useDifferenctSymbol = config.Set<FormatConfiguration>().Get(x => x.Currency.UseDifferenctSymbol);
            var format = config.Set<FormatConfiguration>().Get(x => x.Currency.NumberFormatInfo);

            // The culture is changed only when the flag is set and a format is configured;
            // otherwise the thread keeps its current culture.
            if (useDifferenctSymbol && format != null)
            {
                // Clone gives a writable copy, so its NumberFormat can be assigned. The change
                // affects only the current thread's culture and UI culture.
                CultureInfo ruRuDateTimeFormat = (Thread.CurrentThread.CurrentCulture.Clone()) as CultureInfo;
                ruRuDateTimeFormat.NumberFormat = format;

                Thread.CurrentThread.CurrentCulture = ruRuDateTimeFormat;
                Thread.CurrentThread.CurrentUICulture = ruRuDateTimeFormat;
            }

            // This resolves the container-controlled instance registered in Initialize, so it is
            // the same object that the rest of the module receives.
            var taxCharge = Container.Resolve<GrasslandTaxChargeProcessor>();
            // The processor set up here is the one the screens ask for (the register's receipt printer).
            Container.RegisterInstance<IGrasslandTaxChargeProcessor>(taxCharge);
            var taxTableName = Container.Resolve<IConfigurationManager>().Set<EnterpriseConfiguration>().Get(x => x.TaxCharge.DefaultTaxTableName);
            var taxService = Container.Resolve<IServiceBase<TaxTable>>();
            // The whole collection is fetched and the first table whose name matches is used. If
            // none matches, the processor's settings and "DefaultTaxTable" are left unchanged.
            var tax = taxService.GetCollection(null, null).FirstOrDefault(x => x.Name == taxTableName);
            var runTimeStorage = Container.Resolve<IRuntimeStorage>();
            if (tax != null)
            {
                taxCharge.SetSettings(tax.Settings);
                // The chosen table's Id is stored under "DefaultTaxTable" in runtime storage.
                runTimeStorage.Configure<int>("DefaultTaxTable", tax.Id);
            }
        }
        #endregion


    }
}
