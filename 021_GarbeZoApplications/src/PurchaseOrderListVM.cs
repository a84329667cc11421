/*
 * View model for the purchase order list: the constructor sets up the grid columns, including
 * links that open an order or its vendor. On navigation, the presence of an "archive" parameter
 * sets a flag that processQuery later reads. Depending on that flag, processQuery limits the rows
 * either to finished orders or to active ones. The flag lives on the instance, so each navigation
 * replaces the previous choice.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Purchase order list
    /// </summary>
    [AutoCommands]
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public class PurchaseOrderListVM : ListVM<PurchaseOrder>
    {
        /// <summary>
        /// Opens the vendor view and passes the vendor id as the "id" query value. Reading
        /// VendorId.Value throws when the id is empty, and CanViewVendor returns false in that
        /// case.
        /// </summary>
        [AutoCommand]
        private void ViewVendor(PurchaseOrder item)
        {

            if (item == null) return;

            UriQuery query = new UriQuery();
            query.Add("id", item.VendorId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(VendorV), query);
        }

        /// <summary>
        /// Returns false for a null row and for an order with no vendor id.
        /// </summary>
        private bool CanViewVendor(PurchaseOrder item)
        {

            return item != null && item.VendorId.HasValue;
        }

        private bool archive = false;

        private bool notArchive { get; set; }
        public PurchaseOrderListVM()
            : base(typeof(PurchaseOrderV), typeof(PurchaseOrderEditV), typeof(PurchaseOrderActionV))
        {
            // Both link columns are bound to commands by name: ViewCommand for the order and
            // ViewVendorCommand for the vendor. The Total column uses the standard "c" currency
            // format.
            SetColumn(x => x.Document.DocumentId, "Purchase Order", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Purchase Order", "Document.DocumentId", "ViewCommand", 150))
                    .SetColumn(x => x.Document.Date, "Date", true, 100, cellStyle: "rightCellStyle")
                    .SetColumn(x => x.VendorName, "Vendor", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Vendor", "VendorName", "ViewVendorCommand", -1))
                    .SetColumn(x => x.SupplierInvoice, "Supplier Invoice")
                    .SetColumn(x => x.Status, "Status", true, 100, null, null, null, null, cellStyle: "centerCellStyle")
                    .SetColumn(x => x.Currency.Total, "Total", false, 100, null, null, null, null, "c", cellStyle: "centerCellStyle")
                    .SetColumn(x => x.Audit.UpdatedDate, "Last Update", true, 0, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120));

        }

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null)
            {
                // Only the presence of the parameter is checked, not its value, so "archive=false"
                // also turns archive mode on.
                if (navigationContext.Parameters["archive"] != null)
                {
                    archive = true;
                    
                }
                else
                {
                    // Resetting the flag matters because the instance can be navigated to again
                    // without the parameter.
                    archive = false;
                }
            }
        }

        /// <summary>
        /// Starts from the base query and then replaces its status filter.
        /// </summary>
        protected override QueryModel processQuery(QueryModel model)
        {
            var result = base.processQuery(model);
            if (archive)
            {
                // The two lists split the statuses: archive shows Closed or Canceled, the
                // default shows Receiving, Received, Open and Draft. A status added to neither list never appears in
                // either view. This overwrites any AdditionalPredicate set by the base query.
                result.AdditionalPredicate = DocumentStatusQuery.Generate(PurchaseOrderStatus.Closed) + " OR " + DocumentStatusQuery.Generate(PurchaseOrderStatus.Canceled) ;
               
            }
            else
                result.AdditionalPredicate = DocumentStatusQuery.Generate(PurchaseOrderStatus.Receiving) + " OR " + DocumentStatusQuery.Generate(PurchaseOrderStatus.Received) + " OR " + DocumentStatusQuery.Generate(PurchaseOrderStatus.Open) + " OR " + DocumentStatusQuery.Generate(PurchaseOrderStatus.Draft); 
            return result;

        }

    }
}
