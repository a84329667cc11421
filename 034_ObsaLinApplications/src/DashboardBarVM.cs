/*
 * Builds the dashboard section's menu and turns menu picks into screens or documents. The menu is
 * a Dashboard entry plus a Reports group with six report children. MenuNavigate maps a picked name
 * either to a navigation, passing the name as documentType where the target takes it, or to a
 * document interaction raised through the injected InteractionService. Arriving at this section
 * always opens the dashboard screen.
 */
using Grassland.Infrastructure;
using Grassland.Applications;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Windows;
 
using Microsoft.Practices.Prism;

namespace ObsaLin.Applications
{
    public class DashboardBarVM : MenuItemVM
    {
        public DashboardBarVM()
        {
            // MenuNavigate matches entries by Name. The Reports group has an empty Name, which
            // matches no case there, so picking the group itself does nothing.
            base.Items = new List<StandardMenu>() { 
                new StandardMenu() { Name = "Dashboard",DisplayName="Dashboard"},
                new StandardMenu() { Name = "",DisplayName="Reports",
                    ChildMenus = new List<StandardMenu>{ 
                        new StandardMenu() { Name = "InvoiceListReport",DisplayName="Invoice List Report"},
                        new StandardMenu() { Name = "InventorySalesReport",DisplayName="Inventory Sales Report"},
                        new StandardMenu() { Name = "ItemInquiryReport",DisplayName="Item Inquiry Report"},
                        new StandardMenu() { Name = "InvoicingTransactionHistoryReport",DisplayName="Invoicing Transaction History Report"},
                        new StandardMenu() { Name = "ReceivableAgingReport",DisplayName="Receivable Aging Report"},
                        new StandardMenu() { Name = "ReceiptListReport",DisplayName="Receipt List Report"},
                    }
                },
            };
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Runs after the base handling, so every navigation to this section also requests
            // DashboardV with no parameters.
            NavigationService.RequestNavigate(typeof(DashboardV), null);
        }

        protected override void MenuNavigate(string menu)
        {
            // Built before the switch for every pick, but only the GenericReportGeneratorV cases
            // pass it on; that view receives the picked name as documentType, so ReceiptListReport
            // yields documentType=ReceiptListReport.
            var parameters = new UriQuery();
            parameters.Add("documentType", menu);
            switch (menu)
            {
                case "Dashboard":
                    NavigationService.RequestNavigate(typeof(DashboardV), null);
                    break;
                case "InvoiceListReport":
                    // This report has its own view and is opened without parameters.
                    NavigationService.RequestNavigateAction(typeof(InvoiceListReportV));
                    break;
                case "InventorySalesReport":
                    NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
                    break;
                case "ItemInquiryReport":
                    NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
                    break;
                case "InvoicingTransactionHistoryReport":
                    NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
                    break;
                case "ReceivableAgingReport":
                    // The interaction cases open no view; they raise a document with only a name
                    // and a type set and no data id. The menu key and the document type can
                    // differ: BackOrderSummryReport raises BackOrderSummary.
                    issueReceivableAgingReport();
                    break;
                case "ReceiptListReport":
                    NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), parameters);
                    break;
                case "BackOrderReport":
                    issueBackOrderReport();
                    break;
                case "BackOrderSummryReport":
                    issueBackOrderSummary();
                    break;
            }
        }

        /// <summary>
        /// Unity fills this when the container resolves the view model, since the Dependency
        /// attribute marks it for property injection; the issue methods below call it.
        /// </summary>
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        private void issueReceivableAgingReport()
        {
            var interact = new InteractionDocument();
            interact.Parameters.DocumentName = "Receivable Aging Report";
            interact.Parameters.DocumentType = "ReceivableAgingReport";
            this.InteractionService.Raise(interact);
        }

        private void issueBackOrderReport()
        {
            var interact = new InteractionDocument();
            interact.Parameters.DocumentName = "Back Order Report";
            interact.Parameters.DocumentType = "BackOrderReport";
            this.InteractionService.Raise(interact);
        }

        private void issueBackOrderSummary()
        {
            var interact = new InteractionDocument();
            interact.Parameters.DocumentName = "Back Order Summary";
            interact.Parameters.DocumentType = "BackOrderSummary";
            this.InteractionService.Raise(interact);
        }
    }
}
