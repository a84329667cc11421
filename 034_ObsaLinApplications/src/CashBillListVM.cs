/*
 * Builds the cash bill list screen. The constructor reads configuration flags that decide which
 * grid columns and search filters appear, and the link columns' commands navigate to the sales
 * order or customer behind a row. OnNavigatedTo records whether navigation carried a "today"
 * parameter, and processQuery reads that flag to limit results to bills created today. For that
 * reason navigation must come before querying for the restriction to apply. When the "Service"
 * filter is selected, processQuery replaces the search query with a match on the work-in-progress
 * document held in each bill's dynamic expansion data.
 */
namespace ObsaLin.Applications {
    using System;
    using System.Linq.Expressions;
    using System.Windows.Data;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    using Grassland.Applications;
    using Grassland.Declarative;

    using Grassland.Enterprise;
    using Grassland.Enterprise.Common;
    using Grassland.Enterprise.Domain;

    using ObsaLin.Common;
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using Grassland.Infrastructure;


    [AutoCommands]
    public class CashBillListVM : ListVM<CashBill> {
        public bool EnableSalesOrder { get; set; }
        public bool EnableWorkInProgress { get; set; }

        /// <summary>
        /// Stays null until the first navigation; after that it is true only if the navigation
        /// parameters held "today".
        /// </summary>
        private bool? today;

        public CashBillListVM(IConfigurationManager configurationManager)
            : base(typeof(CashBillV), actionView: typeof(CashBillActionV)) {
            EnableManage = false;

            EnableSalesOrder = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesOrder.Enable);
            EnableWorkInProgress = configurationManager.Set<CRMConfiguration>().Get(x => x.CashBill.WorkInProgressAutoFill);

            SetColumn(x => x.Document.DocumentId, "Document", columnTemplate: DataGridColumnHelper.GenerateLink("Document", "Document.DocumentId", "ViewCommand"))
                .SetColumn(x => x.Document.Date, "Date")
                .SetColumn(x => x.CustomerName, "Customer", columnTemplate: DataGridColumnHelper.GenerateLink("Customer", "CustomerName", "ViewCustomerCommand", width: -1))
                .SetColumn(x => x.Currency.Total, "Amount", false, format: "C");

            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.EnableList)) {
                SetColumn(x => x.Branch.Name, "Branch", width: 150);
            }

            if (EnableSalesOrder) {
                SetColumn(x => x.SalesOrder.Document.DocumentId, "Linked Documents", columnTemplate: DataGridColumnHelper.GenerateLink("Linked Documents", "SalesOrder.Document.DocumentId", "ViewSalesOrderCommand"))
                    .SetColumn(x => x.SalesOrder.Document.Date, "Document Date")
                    .SetColumn(x => x.SalesOrder.Currency.Total, "Document Amount", false, format: "C");
            }

            SetColumn(x => x.Status);

            if (EnableWorkInProgress) {
                // This column has no property expression and binds straight to the
                // WorkInProgressDocument entry of each row's extension data.
                SetColumn<object>(null, bindingBase: new Binding("Extension.WorkInProgressDocument") {
                }, columnName: "Service");
                // Adds a "Service" search filter whose {0} placeholder takes the search text;
                // processQuery checks for this same filter name.
                ListTopBar.Filters.Add(new Tuple<string, string, Type>("Service", "it.Dynamic.Expansion LIKE '%\"WorkInProgressDocument\":\"%{0}%\"%'", typeof(string)));
            }

            SetColumn(x => x.Audit.UpdatedDate, "Last Update", columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate"));
        }

        [AutoCommand]
        private void viewSalesOrder(CashBill item) {
            // A row with no linked sales order is ignored, so clicking it does nothing.
            if (item != null && item.SalesOrderId != null) {
                UriQuery query = new UriQuery();
                query.Add("id", item.SalesOrderId.ToString());
                this.NavigationService.RequestNavigateAction(typeof(SalesOrderV), query);
            }
        }

        [AutoCommand]
        private void viewCustomer(CashBill item) {
            if (item != null && item.CustomerId != null) {
                UriQuery query = new UriQuery();
                query.Add("id", item.CustomerId.ToString());
                this.NavigationService.RequestNavigateAction(typeof(CustomerV), query);
            }
        }

        /// <summary>
        /// Returns false for a null row and for a row with no customer id.
        /// </summary>
        private bool canViewCustomer(CashBill item) {
            return item != null ? item.CustomerId != null : false;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext) {
            base.OnNavigatedTo(navigationContext);

            // Only the key's presence counts, so any non-null value, even "false", turns the today
            // restriction on.
            today = navigationContext.Parameters["today"] != null;
        }

        protected override QueryModel processQuery(QueryModel model) {
            var query = base.processQuery(model);
            // The assignment replaces any includes set by the base, and it loads the sales order
            // and branch that the optional columns display.
            query.Includes = new string[] { "SalesOrder", "Branch" };

            if (today.HasValue && today.Value) {
                // The range runs from midnight today to midnight tomorrow, with both ends
                // formatted to the minute as yyyy-MM-dd HH:mm.
                query.AdditionalPredicate = string.Format("it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'",
                    DateTime.Today, DateTime.Today.AddDays(1));
            }

            // Process work in progress search
            if (ListTopBar.SelectedFilter.Item1 == "Service") {
                // This overwrites the query built by the base. Single quotes in the search text
                // are doubled so they stay inside the literal, and null search text becomes empty,
                // which leaves only the key pattern to match.
                query.Query = string.Format("it.Dynamic.Expansion LIKE '%\"WorkInProgressDocument\":\"%{0}%\"%'", (query.SearchText ?? string.Empty).Replace("'", "''"));
            }

            return query;
        }
    }
}
