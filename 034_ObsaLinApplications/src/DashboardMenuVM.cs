/*
 * Builds the dashboard's menu entry: a Dashboard action that navigates to DashboardV and a Reports
 * group whose child actions all route through genericReport. The constructor registers the
 * actions, reads two configuration flags once to gate the sales person reports, and then sets
 * Enabled from the security guard. genericReport maps a report action name to a generator type. It
 * then either navigates to a report view with query parameters or requests a document view for a
 * DTO type. Names that match no branch go to GenericReportGeneratorV with only the document type.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Applications;
using Grassland.Foundation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using DocumentGeneration = ObsaLin.Common.DocumentGeneration;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Derives from MenuItemVM, which supplies the SetMenuAction builder, NavigationService and
    /// Enabled members used here.
    /// </summary>
    public class DashboardMenuVM : MenuItemVM
    {
        public DashboardMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // SetMenuAction returns the builder so the calls chain; the Reports entry gets a null
            // action and its lambda adds the children, each paired with genericReport. The branch
            // keys in genericReport are these labels written without spaces, so a label edited
            // here without its string there ends in the final else. The two sales person entries
            // take a third boolean: the performance report needs SalesPerson.Enable, and the
            // commission report needs both Product.Commission.Enable and SalesPerson.Enable,
            // evaluated when the constructor runs.
            this.SetMenuAction("Dashboard", () => this.NavigationService.RequestNavigate(typeof(DashboardV)))
                .SetMenuAction("Reports", null, true, x => x
                    .SetChildMenuActionWithName("Today Settlement", genericReport)
                    .SetChildMenuActionWithName("Settlement Report", genericReport)
                    .SetChildMenuActionWithName("Sales Summary Report", genericReport)
                    .SetChildMenuActionWithName("Daily Sales Summary Report", genericReport)
                    .SetChildMenuActionWithName("Close Sales Report", genericReport)
                    .SetChildMenuActionWithName("Invoice List Report", genericReport)
                    .SetChildMenuActionWithName("Inventory Sales Report", genericReport)
                    .SetChildMenuActionWithName("Inventory Sales Report2", genericReport)
                    .SetChildMenuActionWithName("Profit Estimation", genericReport)
                    .SetChildMenuActionWithName("Cost-Price Profit", genericReport)
                    .SetChildMenuActionWithName("Item Inquiry Report", genericReport)
                    .SetChildMenuActionWithName("Item Inquiry Stock Report", genericReport)
                    .SetChildMenuActionWithName("Invoicing Transaction History Report", genericReport)
                    .SetChildMenuActionWithName("Receivable Aging Report", genericReport)
                    .SetChildMenuActionWithName("Receipt List Report", genericReport)
                    .SetChildMenuActionWithName("Sales Person Performance Report", genericReport, configurationManager.Set<CRMConfiguration>().Get(l => l.SalesPerson.Enable))
                    .SetChildMenuActionWithName("Sales Person Commission Report", genericReport, configurationManager.Set<Grassland.Enterprise.Common.EnterpriseConfiguration>().Get(l => l.Product.Commission.Enable) && configurationManager.Set<CRMConfiguration>().Get(l => l.SalesPerson.Enable))
                    .SetChildMenuActionWithName("Tax Report", genericReport)
                    .SetChildMenuActionWithName("Account Transactions", genericReport)
                    .SetChildMenuActionWithName("Receivables Due Report", genericReport)
                    .SetChildMenuActionWithName("Payables Due Report", genericReport)
                    .SetChildMenuActionWithName("Profit By Sales Person Report", genericReport)
                    );

            // Enabled follows only the Dashboard.View authorization rule; the report items get no
            // separate check in this class.
            this.Enabled = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Dashboard.View));

        }

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }

        /// <summary>
        /// Shared handler for every Reports child. A matched name sets documentType to the name and
        /// targetType to a generator's assembly-qualified name, a string form the type can be
        /// resolved from; most branches then navigate to GenericReportGeneratorV with those
        /// parameters.
        /// </summary>
        void genericReport(string actionName)
        {
            // A fresh query per call, so no values carry over from an earlier report click.
            var parameters = new UriQuery();
            // Comparisons are exact and case-sensitive: "CloseSalesReport" matches, "Close Sales
            // Report" does not. DocumentGeneration here is the alias for
            // ObsaLin.Common.DocumentGeneration declared in the usings.
            if (actionName == "SalesPersonCommissionReport")
            {
                parameters.Add("documentType", actionName);
                parameters.Add("targetType", typeof(DocumentGeneration.SalesPersonCommissionReportGenerator).AssemblyQualifiedName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "CloseSalesReport")
            {
                parameters.Add("documentType", actionName);
                parameters.Add("targetType", typeof(DocumentGeneration.CloseSalesReportGenerator).AssemblyQualifiedName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "SalesSummaryReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.SalesSummaryReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "InvoiceListReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.InvoiceListReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "DailySalesSummaryReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.DailySalesSummaryReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "ItemInquiryReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.ItemInquiryReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "ItemInquiryStockReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.ItemInquiryStockReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "ReceivablesDueReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.ReceivablesDueReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                // Opens a document directly instead of navigating: RequestDocument receives the
                // AccountDueReportItem type and a DocumentViewData whose name and type are both
                // the action name.
                var data = new DocumentViewData() { DocumentName = actionName, DocumentType = actionName };
                NavigationService.RequestDocument(typeof(Grassland.Enterprise.Domain.DTO.AccountDueReportItem), data);
            }
            else if (actionName == "InventorySalesReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.InventorySalesReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "InventorySalesReport2")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.InventorySalesReport2Generator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "SalesPersonPerformanceReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.SalesPersonPerformanceReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "SalesPersonCommissionReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.SalesPersonCommissionReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "SettlementReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.SettlementReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "AccountTransactions")
            {
                // Uses the Grassland.Enterprise generator and navigates to
                // AccountTransactionReportGenerator instead of GenericReportGeneratorV.
                parameters.Add("targetType", typeof(Grassland.Enterprise.Applications.AccountTransactionSettlementReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(AccountTransactionReportGenerator), parameters);
            }
            else if (actionName == "TodaySettlement")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.TodaySettlementReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                // Like the receivables branch, this opens a document for a DTO type, here
                // SettlementReportItem.
                var data = new DocumentViewData() { DocumentName = actionName, DocumentType = actionName };
                // The label is "Today " plus DateTime.Today in the current culture's short date
                // pattern ("d"), so its text depends on the machine's culture.
                data.Data.DateRange = "Today " + DateTime.Today.ToString("d");
                NavigationService.RequestDocument(typeof(Grassland.Enterprise.Domain.DTO.SettlementReportItem), data);
            }
            else if (actionName == "ProfitEstimation")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.ProfitEstimationReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "Cost-PriceProfit")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.CostPriceProfitReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "InvoicingTransactionHistoryReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.InvoicingTransactionHistoryReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "ReceivableAgingReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.ReceivableAgingReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                var data = new DocumentViewData() { DocumentName = actionName, DocumentType = actionName };
                // Opens a document for the ReceivableAgingReportItem type, named and typed with
                // the action name.
                NavigationService.RequestDocument(typeof(Grassland.Enterprise.Domain.DTO.ReceivableAgingReportItem), data);
            }
            else if (actionName == "TaxReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.TaxReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "PayablesDueReport")
            {
                // The generator comes from GarbeZo.Common, not the aliased ObsaLin namespace.
                parameters.Add("targetType", typeof(GarbeZo.Common.DocumentGeneration.PayablesDueReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                var data = new DocumentViewData() { DocumentName = actionName, DocumentType = actionName };
                // RequestDocument receives the generator type itself here, whereas the other
                // document branches pass a DTO item type.
                NavigationService.RequestDocument(typeof(GarbeZo.Common.DocumentGeneration.PayablesDueReportGenerator), data);
            }
            else if (actionName == "ProfitBySalesPersonReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.ProfitBySalesPersonReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else if (actionName == "ReceiptListReport")
            {
                parameters.Add("targetType", typeof(DocumentGeneration.ReceiptListReportGenerator).AssemblyQualifiedName);
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
            else
            {
                // Fallback for any other name: only documentType is set and no targetType, so
                // GenericReportGeneratorV receives just the name.
                parameters.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
            }
        }

        /// <summary>
        /// Performs the same navigation as the Dashboard action lambda registered in the
        /// constructor.
        /// </summary>
        void navigateToDashboard()
        {
            NavigationService.RequestNavigate(typeof(DashboardV));
        }
    }
}
