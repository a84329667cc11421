/*
 * List view model for payments, shown as PaymentViewItem rows. The constructor hands the base
 * class the detail, edit and action view types and defines six grid columns. processQuery asks for
 * each payment's purchase orders and invoices through its lines.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class PaymentListVM : ListVM<PaymentViewItem>
    {
        public PaymentListVM() : base(typeof(PaymentV), typeof(PaymentEditV), typeof(PaymentActionV))
        {
            // Payment number and vendor name render as links bound to ViewCommand and
            // ViewVendorNameCommand; Total is shown as currency.
            SetColumn(x => x.DocumentId, "Payment", true, columnTemplate: DataGridColumnHelper.GenerateLink("Payment", "DocumentId", "ViewCommand"))
                .SetColumn(x => x.Date, "Date", true, 100, cellStyle: "rightCellStyle")
                .SetColumn(x => x.PaidDocumentId, "Document", true)
                .SetColumn(x => x.VendorName, "Vendor Name", false, columnTemplate: DataGridColumnHelper.GenerateLink("Vendor Name", "VendorName", "ViewVendorNameCommand", -1))
                .SetColumn(x => x.Status, "Status", true, 100, cellStyle: "centerCellStyle")
                .SetColumn(x => x.Total, "Total", false, 100, cellStyle: "rightCellStyle", format: "c");
        }
                                                                                 
        protected override QueryModel processQuery(QueryModel model)
        {
            // Replaces any includes already on the query rather than adding to them.
            model.Includes=new string[] { "PaymentLines.PurchaseOrder", "PaymentLines.PurchaseInvoice" };
            return base.processQuery(model);
        }
    
    }
}
