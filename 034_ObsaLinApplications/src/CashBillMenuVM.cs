/*
 * Builds the cash bill menu: today's bills, a new bill, the archive, and four settlement reports
 * split into two groups by separators. A configuration flag or a permission check is passed along
 * with the new-bill entry and each report entry. The whole menu is enabled only when cash bills
 * are enabled in configuration and the user may view them. All report entries share genericReport,
 * which branches on the action name either to open the generic report generator view or to request
 * a document directly.
 */
namespace ObsaLin.Applications {
    using Grassland.Applications;
    using ObsaLin.Common;
    using ObsaLin.Common.DocumentGeneration;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;
    using Grassland.Infrastructure;

    using Microsoft.Practices.Prism;

    public class CashBillMenuVM : MenuItemVM {
        public CashBillMenuVM( IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard ) {
            // Entries added with SetMenuActionWithName call genericReport with a name, which is
            // compared against names without spaces such as TodaySettlement.
            this.SetMenuAction( "Today Cash Bills", this.viewTodayCashBills )
                .SetMenuAction( "New Cash Bill", this.newCashBill, secGuard.Authorized( RuleSet<CRMAuthorizationRules>.Rule( x => x.CashBill.Create ) ) )
                .SetMenuAction( "Archive", () => { this.NavigationService.RequestList( typeof( CashBillListV ) ); } )
                .SetMenuSeparator()
                .SetMenuActionWithName( "Today Cashier Settlement", this.genericReport, configurationManager.Set<CRMConfiguration>().Get( x => x.Report.EnableCashierSettlementReport ) )
                .SetMenuActionWithName( "Cashier Settlement Report", this.genericReport, configurationManager.Set<CRMConfiguration>().Get( x => x.Report.EnableCashierSettlementReport ) )
                .SetMenuSeparator()
                .SetMenuActionWithName( "Today Settlement", this.genericReport, configurationManager.Set<CRMConfiguration>().Get( x => x.Report.EnableSettlementReport ) )
                .SetMenuActionWithName( "Settlement Report", this.genericReport, configurationManager.Set<CRMConfiguration>().Get( x => x.Report.EnableSettlementReport ) )
                ;
            this.Enabled = configurationManager.Set<CRMConfiguration>().Get( x => x.CashBill.Enable ) && secGuard.Authorized( RuleSet<CRMAuthorizationRules>.Rule( x => x.CashBill.View ) );
        }

        private void newCashBill() {
            // Opens the editor with a "new" query parameter instead of an id.
            var uq = new UriQuery { { "new", "new" } };
            this.NavigationService.RequestNavigateAction( typeof( CashBillEditV ), uq );
        }

        /// <summary>
        /// The two archive reports navigate to the generator view with the document type and the
        /// generator's assembly-qualified name. The two "Today" reports instead build a
        /// DocumentViewData with a date range for today and request the document directly. A name
        /// that matches none of the four does nothing.
        /// </summary>
        private void genericReport(string actionName) {
            var uq = new UriQuery();
            if (actionName == "CashierSettlementReport") {
                uq.Add("documentType", actionName);
                uq.Add("targetType", typeof(CashierSettlementReportGenerator).AssemblyQualifiedName);
                this.NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), uq);
                return;
            }

            if (actionName == "SettlementReport") {
                uq.Add("documentType", actionName);
                uq.Add("targetType", typeof(SettlementReportGenerator).AssemblyQualifiedName);
                this.NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), uq);
                return;
            }

            if (actionName == "TodaySettlement") {
                uq.Add("targetType", typeof(TodaySettlementReportGenerator).AssemblyQualifiedName);
                uq.Add("documentType", actionName);

                var model = new DocumentViewData();
                model.DocumentName = actionName;
                model.DocumentType = actionName;
                // Plain concatenation formats the date with the current culture's default pattern,
                // which includes the midnight time.
                model.Data.DateRange = "Today " + System.DateTime.Today;

                this.NavigationService.RequestDocument(typeof(SettlementReportItem), model);
                return;
            }

            if (actionName == "TodayCashierSettlement") {
                uq.Add("targetType", typeof(TodayCashierSettlementReportGenerator).AssemblyQualifiedName);
                uq.Add("documentType", actionName);

                var model = new DocumentViewData();
                model.DocumentName = actionName;
                model.DocumentType = actionName;
                // The "d" format produces only the current culture's short date.
                model.Data.DateRange = "Today " + System.DateTime.Today.ToString("d");

                this.NavigationService.RequestDocument(typeof(TodayCashierSettlementReportGenerator), model);
                return;
            }
        }

        private void viewTodayCashBills() {
            // Opens the bill list in view mode with a "today" query parameter.
            var uq = new UriQuery { { "today", "today" } };
            this.NavigationService.RequestNavigateData( typeof( CashBillListV ), DisplayMode.View, uq );
        }
    }
}
