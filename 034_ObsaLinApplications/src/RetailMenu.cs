/*
 * Builds the POS side-bar menu and carries out its actions. RetailMenuV is the side-bar entry, and
 * RetailMenuVM fills the menu in its constructor, pointing each entry at a method or lambda.
 * Several entries, and the whole menu, depend on flags read from CRMConfiguration. The actions
 * navigate to a view with a UriQuery, publish an event, print, or change and save configuration.
 * The handlers use the injected properties, which Unity sets only after the constructor returns,
 * so the constructor reads configuration through its own parameter instead.
 */
using Grassland.Declarative;
using Grassland.Applications;
using ObsaLin.Applications.Retail;
using ObsaLin.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using System;

namespace ObsaLin.Applications
{
    [SideBar(Icon = "Desktop", Color = "#0066CC", Header = "POS")]
    public class RetailMenuV : MenuItemV
    {
        public RetailMenuV()
            : base()
        {
        }
    }

    public class RetailMenuVM : MenuItemVM
    {
        [Dependency]
        public Microsoft.Practices.Prism.Events.IEventAggregator EventService { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// The third argument of some entries comes from a configuration flag. Reset Cash Register
        /// follows CashRegisterBalance.Enable, and both summary-slip entries follow
        /// Retail.SummarySlip. Discounts has a null action and carries two child entries.
        /// </summary>
        public RetailMenuVM(IConfigurationManager configurationManager)
        {
            this.SetMenuAction("Sales Register", SalesRegister)
                .SetMenuAction("Reset Cash Register", resetBalance, configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.CashRegisterBalance.Enable))
                .SetMenuAction("Today Sales", TodaySales)
                .SetMenuAction("Yesterday Sales", YesterdaySales)
                .SetMenuAction("View Sales", ViewSales)
                .SetMenuSeparator()
                .SetMenuAction("Today Summary Slip", printSummarySlip, configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.SummarySlip))
                .SetMenuAction("Summary Slip", () =>
                {
                    this.NavigationService.RequestWork(typeof(SummarySlipGeneratorV));
                }, configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.SummarySlip))
                .SetMenuSeparator()
                .SetMenuActionWithName("Today Settlement", genericReport)
                .SetMenuActionWithName("Settlement Report", genericReport)
                .SetMenuSeparator()
                .SetMenuAction("Receipt Settings", () =>
                {
                    this.NavigationService.RequestNavigateAction(typeof(ReceiptSettingsV));
                })
                .SetMenuAction("Discounts", null, true,
                    x => x.SetChildMenuAction("View Retail Discounts", () =>
                    {
                        this.NavigationService.RequestNavigateData(typeof(RetailDiscountsV));
                    })
                    .SetChildMenuAction("New Retail Discount", NewRetailDiscount));

            // The whole menu is enabled only when Retail.Enable is set in configuration.
            this.Enabled = configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.Enable);
        }

        private void printSummarySlip()
        {
            // The printer is resolved from the container on each call, and it prints the span from
            // midnight today up to the current time.
            var printer = this.Container.Resolve<SummaryTextPrinter>();
            printer.Print(DateTime.Today, DateTime.Now, false);
        }

        private void NewRetailDiscount()
        {
            // The edit view receives new=new in its query, so the same view serves for creating a
            // discount.
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            this.NavigationService.RequestNavigateAction(typeof(RetailDiscountEditV), query);
        }

        /// <summary>
        /// Both settlement entries call this method with an action name. SettlementReport and
        /// TodaySettlement add the generator's assembly-qualified type name as targetType, so the
        /// generator can be loaded by name. TodaySettlement also requests a SettlementReportItem
        /// document whose date range reads "Today " followed by today's short date in the current
        /// culture. Any other name sets only documentType.
        /// </summary>
        private void genericReport(string actionName)
        {
            UriQuery query = new UriQuery();

            if (actionName == "SettlementReport")
            {
                query.Add("documentType", actionName);
                query.Add("targetType", typeof(ObsaLin.Common.DocumentGeneration.SettlementReportGenerator).AssemblyQualifiedName);
                this.NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), query);
            }
            else if (actionName == "TodaySettlement")
            {
                query.Add("targetType", typeof(ObsaLin.Common.DocumentGeneration.TodaySettlementReportGenerator).AssemblyQualifiedName);
                query.Add("documentType", actionName);
                DocumentViewData data = new DocumentViewData();
                data.DocumentName = actionName;
                data.DocumentType = actionName;
                data.Data.DateRange = "Today " + DateTime.Today.ToString("d");
                this.NavigationService.RequestDocument(typeof (Grassland.Enterprise.Domain.DTO.SettlementReportItem), data);
            }
            else
            {
                query.Add("documentType", actionName);
            }

            this.NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), query);
        }

        public void SalesRegister()
        {
            // When full-screen mode is configured, the register view type and 0 are published
            // through ShowFullScreenEvent rather than navigated to in the normal region.
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.FullScreenRegisterView)) // if yes fullscreen view will be loaded.
            {
                EventService.GetEvent<Grassland.Infrastructure.Event.ShowFullScreenEvent>().Publish(new Tuple<object, int>(typeof(SalesRegisterV), 0)); 
            }
            else
            {
                this.NavigationService.RequestNavigate(typeof(SalesRegisterV));
            }
        }

        public void TodaySales()
        {
            // The today=today flag here, and yesterday=yesterday in the next method, select the
            // period that RetailSalesListV shows. ViewSales passes no flag. Each of the three then
            // arranges the pane as MaxDown.
            UriQuery query = new UriQuery();
            query.Add("today", "today");
            this.NavigationService.RequestNavigateData(typeof(RetailSalesListV), Grassland.Infrastructure.DisplayMode.View, query);
            this.NavigationService.ArrangeView(Grassland.Infrastructure.Navigation.PaneView.MaxDown);
        }

        public void YesterdaySales()
        {
            UriQuery query = new UriQuery();
            query.Add("yesterday", "yesterday");
            this.NavigationService.RequestNavigateData(typeof(RetailSalesListV), Grassland.Infrastructure.DisplayMode.View, query);
            this.NavigationService.ArrangeView(Grassland.Infrastructure.Navigation.PaneView.MaxDown);
        }

        public void ViewSales()
        {
            this.NavigationService.RequestNavigateData(typeof(RetailSalesListV), Grassland.Infrastructure.DisplayMode.View);
            this.NavigationService.ArrangeView(Grassland.Infrastructure.Navigation.PaneView.MaxDown);
        }

        private void resetBalance()
        {
            // Clears the running flag of the cash-register balance and saves at once, so the reset
            // persists across sessions.
            ConfigurationManager.Set<CRMConfiguration>().Configure(x => x.Retail.CashRegisterBalance.Running, false);
            ConfigurationManager.Save();
        }
    }
}
