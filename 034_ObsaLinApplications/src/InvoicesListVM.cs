/*
 * Lists invoices in a grid whose columns are set in the constructor; a branch column is added only
 * when the enterprise configuration enables branch lists. Navigation parameters choose between
 * open, archived and recurring sets. OnNavigatedTo records these as flags, which processQuery then
 * turns into a status predicate for the base query. Row commands navigate to the invoice's
 * customer or to a related detail document, and for the latter also open a matching contextual
 * menu.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Infrastructure;
using ObsaLin.Common;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Runtime.CompilerServices;
using Grassland.Declarative;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class InvoicesListVM : ListVM<InvoiceListItem>
    {
        #region


        public bool enableRecurring
        {
            get;
            set;
        }
        #endregion
        #region Constructors

        public InvoicesListVM(IConfigurationManager configurationManager)
            : base(typeof(InvoiceV), typeof(InvoiceNewV), typeof(InvoiceActionV))
        {
            // Customer name renders as a link bound to ViewCustomerCommand; amount and balance use
            // currency format, and date uses month/day/year.
            SetColumn(x => x.DocumentId, null, true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Invoice", "DocumentId", "ViewCommand", 100d))
                .SetColumn(x => x.Date, null, true, 100.0, null, null, null, null, "M/d/yyyy", "rightCellStyle")
                .SetColumn(x => x.CustomerName, null, true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Customer", "CustomerName", "ViewCustomerCommand"))
                .SetColumn(x => x.Status, null, true, 100.0, null, null, null, null, null, "centerCellStyle")
                .SetColumn(x => x.Amount, null, false, 100.0, null, null, null, null, "{0:C}", "rightCellStyle")
                .SetColumn(x => x.Balance, null, false, 100.0, null, null, null, null, "{0:C}", "rightCellStyle");

            // The branch column goes in before Last Update, which is added next so that it stays
            // the final column.
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.EnableList))
                SetColumn(x => x.Branch, null, true, 150.0, null, null, null, null, null, "rightCellStyle");

            SetColumn(x => x.UpdatedDate, null, false, 0, null, null, null, DataGridColumnHelper.GenerateRelativeTime("Last Update", "UpdatedDate", 120d));
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Each flag depends only on whether archive or recurring is present, not on its value;
            // a null context keeps the flags from the previous navigation.
            if (navigationContext != null)
            {
                if (navigationContext.Parameters["archive"] != null)
                    archive = true;
                else
                    archive = false;
                if (navigationContext.Parameters["recurring"] != null)
                    recurring = true;
                else
                    recurring = false;
            }
        }

        #endregion

        /// <summary>
        /// Set in OnNavigatedTo and read in processQuery; both start false.
        /// </summary>
        private bool archive;
        private bool recurring;
        /// <summary>
        /// Open lists show Draft, Open, Processed and PartialPaid invoices; archived lists show Closed
        /// and Canceled ones.
        /// </summary>
        protected override QueryModel processQuery(QueryModel model)
        {
            var result = base.processQuery(model);
            // The statuses are joined with OR, and any predicate built by the base query is
            // overwritten here.
            if (archive)
                result.AdditionalPredicate = DocumentStatusQuery.Generate(InvoiceStatus.Closed) + " OR " + DocumentStatusQuery.Generate(InvoiceStatus.Canceled);
            else
                result.AdditionalPredicate = DocumentStatusQuery.Generate(InvoiceStatus.Draft) + " OR " + DocumentStatusQuery.Generate(InvoiceStatus.Open) + " OR " + DocumentStatusQuery.Generate(InvoiceStatus.Processed) + " OR " + DocumentStatusQuery.Generate(InvoiceStatus.PartialPaid);
            // Recurring wins over archive: with both parameters present, the list shows only
            // Recurring invoices.
            if (recurring)
                result.AdditionalPredicate = DocumentStatusQuery.Generate(InvoiceStatus.Recurring);
            // Item1 names the selected top bar filter; for Service, Item2 is a format string whose
            // {0} receives the search text, and the result is written to Query on the incoming
            // model.
            if (ListTopBar.SelectedFilter != null && ListTopBar.SelectedFilter.Item1 == "Service")
            {
                model.Query = string.Format(ListTopBar.SelectedFilter.Item2, model.SearchText);
            }
            return result;
        }

        [AutoCommand]
        private void ViewCustomer(InvoiceListItem item)
        {
            if (item == null) return;

            var param = new Microsoft.Practices.Prism.UriQuery();
            // Value is read without a check because CanViewCustomer enables the command only when
            // CustomerId has a value.
            param.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), param);
        }

        private bool CanViewCustomer(InvoiceListItem item)
        {
            return item == null ? false : item.CustomerId.HasValue;
        }

        [AutoCommand]
        private void ViewDocument(InvoiceListItemDetail item)
        {
            if (item == null) return;

            Type documentType = null;
            Type contextualMenuType = null;

            // Sales returns open the ordinary credit note view, while sales protection notes use
            // their own view; both share the credit note action menu.
            switch (item.DetailDocumentType)
            {
                case "Quotation":
                    documentType = typeof(QuotationV);
                    contextualMenuType = typeof(QuotationActionV);
                    break;
                case "Delivery Note":
                    documentType = typeof(DeliveryNoteV);
                    contextualMenuType = typeof(DeliveryNoteActionV);
                    break;
                case "Credit Note":
                    documentType = typeof(CreditNoteV);
                    contextualMenuType = typeof(CreditNoteActionV);
                    break;
                    
                case "Credit Note (Sales Protection)":
                    documentType = typeof(SalesProtectionV);
                    contextualMenuType = typeof(CreditNoteActionV);
                    break;
                case "Credit Note (Sales Return)":
                    documentType = typeof(CreditNoteV);
                    contextualMenuType = typeof(CreditNoteActionV);
                    break;
            }
            // Any other detail type leaves both types null, so no contextual menu is requested;
            // the id comes from the detail row, not from the invoice.
            var param = new Microsoft.Practices.Prism.UriQuery();
            param.Add("id", item.Id.ToString());
            NavigationService.RequestNavigateAction(documentType, param);
            if (contextualMenuType != null)
                NavigationService.RequestContextualMenu(contextualMenuType, param);
        }
    }
}
