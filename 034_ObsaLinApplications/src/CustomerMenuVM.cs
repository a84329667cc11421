/*
 * Builds the customer menu: view the list, create a customer, a credit-limit report and an Excel
 * export. Each action navigates through NavigationService or runs a handler. Container is
 * property-injected by Unity after construction, so only handlers that run later, such as the
 * export, can use it, and the constructor cannot.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public class CustomerMenuVM : MenuItemVM
    {

        public CustomerMenuVM(IConfigurationManager configuration, IGrasslandSecurityGuard secGuard)
        {

            // The boolean passed with each action is evaluated once, here at construction. New
            // Customer needs create permission, and the report needs credit limits enabled in
            // configuration plus permission to view them. The export is added with no condition.
            SetMenuAction("View Customers", () => { NavigationService.RequestNavigateData(typeof(CustomerListV), DisplayMode.View); }, true)
                .SetMenuAction("New Customer", newCustomer, secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Customer.Create)))
                .SetMenuSeparator()
                .SetMenuActionWithName("Credit Limits Report", genericReport, configuration.Set<CRMConfiguration>().Get(x => x.Customer.EnableCustomerCreditLimit) && secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Customer.CustomerLimit.View)))
                .SetMenuActionWithName("Export Customer list to Excel format", ExportListInExcel);
            // The whole menu is enabled only when the customer module is on in configuration and
            // the user may view customers.
            Enabled = configuration.Set<CRMConfiguration>().Get(x => x.Customer.Enable) && secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Customer.View));
        }

        private void newCustomer()
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");

            NavigationService.RequestNavigateAction(typeof(CustomerEditV), query);
        }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Arriving at this menu also opens the customer list in view mode, the same as the
            // View Customers action.
            NavigationService.RequestNavigateData(typeof(CustomerListV), DisplayMode.View);
        }

        private void genericReport(string actionName)
        {

            UriQuery query = new UriQuery();
            // Only the action name "CreditLimitsReport" requests a document, and any other name
            // does nothing.
            if (actionName == "CreditLimitsReport")
            {
                query.Add("targetType", typeof(ObsaLin.Common.DocumentGeneration.CustomerCreditLimitReportGenerator).AssemblyQualifiedName);
                query.Add("documentType", actionName);

                // The action name is used as both the document name and the document type, and the
                // request is keyed by the CustomerCreditLimitReportItem DTO type.
                DocumentViewData documentData = new DocumentViewData();
                documentData.DocumentName = actionName;
                documentData.DocumentType = actionName;
                NavigationService.RequestDocument(typeof(Grassland.Enterprise.Domain.DTO.CustomerCreditLimitReportItem), documentData);
            }


        }
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Writes every customer to the Excel file the user picks, in the customer import layout.
        /// </summary>
        private void ExportListInExcel(string actionName)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "Excel (*.xlsx)|*.xlsx", FileName = "Customers.xlsx" };
            // ShowDialog returns a nullable bool, so both false (cancel) and null end the export.
            if (dialog.ShowDialog() != true)
                return;
            // Any existing file at the chosen path is removed before exporting, and File.Delete
            // does nothing when no file exists there.
            System.IO.File.Delete(dialog.FileName);
            // A merger is resolved for each export; it fills its table from the full customer
            // collection and then writes that table to the chosen file.
            var merger = Container.Resolve<Grassland.Enterprise.Applications.CustomerRecordMerger>();
            merger.FillTable(merger.Customers.GetCollection());
            merger.Export(new System.IO.FileInfo(dialog.FileName));
        }
    }
}
