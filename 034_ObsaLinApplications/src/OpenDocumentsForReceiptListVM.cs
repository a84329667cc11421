/*
 * Read-only grid of open documents for receipt. The constructor defines the columns, turns off
 * manage actions, and subscribes to invoice and credit note refresh events so that a change to
 * either kind reloads the list. A customer command opens the customer detail for a row that has a
 * customer.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using System;
using System.Windows.Input;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
	[AutoCommands]
	public class OpenDocumentsForReceiptListVM : ListVM<DocumentListItem>
	{
		public OpenDocumentsForReceiptListVM(IEventAggregator eventService)
			: base(null, null, null)
		{
			SetColumn(x => x.DocumentId, "Document Id", true, 100, null, null, null, DataGridColumnHelper.GenerateLink("Document", "DocumentId", "ViewDocumentCommand", 0), cellStyle: "rightCellStyle")
			.SetColumn(x => x.Date, "Date", true, 100)
			.SetColumn(x => x.CustomerName, "Customer Name", true, -1)
			.SetColumn(x => x.Status, "Status", true, 100, cellStyle: "centerCellStyle")
			.SetColumn(x => x.Total, "Total", true, 100)
			.SetColumn(x => x.Balance, "Balance", true, 100)
			.SetColumn(x => x.UpdatedDate, "UpdatedDate", true, 100, null, null, null, DataGridColumnHelper.GenerateRelativeTime("Last Update", "UpdatedDate", 120));

			eventService.GetEvent<RefreshEvent<Invoice>>().Subscribe(InvoiceListRefresh); // handle invoice updated/created/deleted event
			eventService.GetEvent<RefreshEvent<CreditNote>>().Subscribe(CreditNoteListRefresh); // handle credit note updated/created/deleted event
			base.EnableManage = false;
		}

		private void InvoiceListRefresh(Invoice item)
		{
			// The changed invoice itself is ignored; the whole list is re-queried through
			// refresh(false).
			this.refresh(false);
		}

		private void CreditNoteListRefresh(CreditNote item)
		{
			// Same full reload as for invoices; the credit note passed in is not used.
			this.refresh(false);
		}

		private DelegateCommand<DocumentListItem> viewCustomerCommand;
		public System.Windows.Input.ICommand ViewCustomerCommand
		{
			get
			{
				return viewCustomerCommand ?? (viewCustomerCommand = new DelegateCommand<DocumentListItem>(ViewCustomer, CanViewCustomer));
			}
		}
		private void ViewCustomer(DocumentListItem item)
		{
			if (item == null) { return; }
			// CustomerId.Value relies on CanViewCustomer having disabled the command for rows
			// without a customer.
			var query = new Microsoft.Practices.Prism.UriQuery() { { "id", item.CustomerId.Value.ToString() } };
			NavigationService.RequestNavigateAction(typeof(CustomerV), query);
		}
		private bool CanViewCustomer(DocumentListItem item)
		{
			if (item != null)
			{
				// A null selection or a row without a CustomerId leaves the command disabled.
				return item.CustomerId.HasValue;
			}
			return false;
		}
	}
}
