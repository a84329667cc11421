/*
 * Lists delivery notes in a grid whose columns are declared in the constructor, and asks the base
 * query to load each note's invoice as well. A row command navigates from a note to that invoice.
 * The constructor hands the base class the view, edit and action view types used for a note.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System.Runtime.CompilerServices;
using Grassland.Declarative;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class DeliveryNoteListVM : ListVM<DeliveryNote>
    {
        #region Constructors

        public DeliveryNoteListVM()
            : base(typeof(DeliveryNoteV), typeof(DeliveryNoteEditV), typeof(DeliveryNoteActionV))
        {
            // The document id and invoice id columns render as links bound to ViewCommand and
            // ViewInvoiceCommand, and the last update column shows relative time.
            SetColumn(x => x.Document.DocumentId, "Delivery Note", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Delivery Note", "Document.DocumentId", "ViewCommand", 150d))
                .SetColumn(x => x.Document.Date, "Date", true, 100.0, null, null, null, null, null, "rightCellStyle")
                .SetColumn(x => x.Invoice.Document.DocumentId, "Invoice", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Invoice", "Invoice.Document.DocumentId", "ViewInvoiceCommand"))
                .SetColumn(x => x.Status, "Status", false, 100.0, null, null, null, null, null, "centerCellStyle")
                .SetColumn(x => x.Audit.CreatedBy, "Created By", true, 0)
                .SetColumn(x => x.Audit.UpdatedDate, "Last Update", false, 0, null, null, null, DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120d));

        }

        #endregion

        protected override QueryModel processQuery(QueryModel model)
        {
            var result = base.processQuery(model);
            // Assigns a new array, so any includes set by the base query are replaced by Invoice,
            // which the invoice column and CanViewInvoice read.
            result.Includes = new string[] { "Invoice" };
            return result;
        }

        #region View Invoice

        [AutoCommand]
        private void ViewInvoice(DeliveryNote item)
        {
            // A null row does nothing; navigation passes the note's InvoiceId as the id query
            // parameter.
            if (item == null) return;

            var param = new Microsoft.Practices.Prism.UriQuery();
            param.Add("id", item.InvoiceId.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceV), param);
        }

        private bool CanViewInvoice(DeliveryNote item)
        {
            // Enabled only when the loaded invoice has a non-empty document id, so the command is
            // disabled for notes with no invoice.
            return item != null && item.Invoice != null && !string.IsNullOrEmpty(item.Invoice.Document.DocumentId);
        }

        #endregion
    }
}
