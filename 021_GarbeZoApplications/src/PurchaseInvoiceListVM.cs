/*
 * Shows purchase invoices in a grid with linked document and vendor columns, and splits them into
 * active and archived sets by status. OnNavigatedTo sets the archive flag from whether an
 * "archive" parameter is present. processQuery then adds a status predicate: Closed or Canceled
 * for the archive, and Receiving, Received, Open or Paid otherwise. The vendor link navigates to
 * the vendor view by id when the invoice has one.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class PurchaseInvoiceListVM : ListVM<PurchaseInvoice>
    {
        /// <summary>
        /// Read by processQuery; it is set only by OnNavigatedTo.
        /// </summary>
        private bool archive { get; set; }

        public PurchaseInvoiceListVM() : base(typeof(PurchaseInvoiceV), null, typeof(PurchaseInvoiceActionV))
        {
            // The document and vendor columns are links bound to ViewCommand and
            // ViewVendorCommand.
            SetColumn(x => x.Document.DocumentId, "Purchase Invoice", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Purchase Invoice", "Document.DocumentId", "ViewCommand", 150)).
                SetColumn(x => x.Document.Date, "Date", true, 100, null, null, null, null, null, "rightCellStyle").
                SetColumn(x => x.VendorName, "Vendor", true, 0, null, null, null,DataGridColumnHelper.GenerateLink("Vendor", "VendorName", "ViewVendorCommand",-1)).
                SetColumn(x => x.SupplierInvoice, "Supplier Invoice", true, 100).
                SetColumn(x => x.Status, "Status", false, 100, null, null, null,null, null, "centerCellStyle").
                SetColumn(x => x.Currency.Total, "Total", false, 100, null, null, null,null, "c", "centerCellStyle").
                SetColumn(x => x.Audit.CreatedBy, "Created By", true, 100).
                SetColumn(x => x.Audit.UpdatedDate, "Last Update", false, 0, null, null, null,
                        DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120));
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            var result = base.processQuery(model);
            if (archive)
            {
                // This assignment replaces whatever AdditionalPredicate the base query produced.
                result.AdditionalPredicate = DocumentStatusQuery.Generate(PurchaseInvoiceStatus.Closed) + " OR " + DocumentStatusQuery.Generate(PurchaseInvoiceStatus.Canceled);
            }
            else
            {
                result.AdditionalPredicate = DocumentStatusQuery.Generate(PurchaseInvoiceStatus.Receiving) + " OR " + DocumentStatusQuery.Generate(PurchaseInvoiceStatus.Received) + " OR " + DocumentStatusQuery.Generate(PurchaseInvoiceStatus.Open) + " OR " + DocumentStatusQuery.Generate(PurchaseInvoiceStatus.Paid);
            }

            // For a "Service" filter, its second item is a format string into which the search
            // text is inserted; the result is written to the incoming model's Query.
            if (ListTopBar.SelectedFilter != null && ListTopBar.SelectedFilter.Item1 == "Service")
            {
                model.Query = string.Format(ListTopBar.SelectedFilter.Item2, model.SearchText);
            }
            return result;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // A null context leaves the archive flag as it was.
            if (navigationContext != null)
            {
                if (navigationContext.Parameters["archive"] != null)
                {
                    // Only the presence of the parameter matters, not its value.
                    archive = true;
                }
                else
                {
                    archive = false;
                }
            }
        }


        [AutoCommand]
        void ViewVendor(PurchaseInvoice item)
        {
            if (item == null)
            {
                return;
            }
            var query = new UriQuery();
            // Value is read directly; CanViewVendor keeps the command disabled when VendorId is
            // empty.
            query.Add("id", item.VendorId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(VendorV), query);
        }

        /// <summary>
        /// Returns false for a null item or for an invoice with no vendor id.
        /// </summary>
        bool CanViewVendor(PurchaseInvoice item)
        {
            if (item != null)
            {
                return item.VendorId.HasValue;
            }
            return false;
        }

        /// <summary>
        /// The vendor link column binds to this command by name.
        /// </summary>
        public ICommand ViewVendorCommand
        {
            get;
            set;
        }
    }
}
