/*
 * Detail view model for a delivery note. It loads the note together with its lines and offers a
 * command that opens the linked invoice. While the note is shown, it keeps a contextual action
 * menu and the custom fields panel tied to the note.
 */
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System.Collections.Generic;
using System.Windows.Input;
using Grassland.Applications;

namespace ObsaLin.Applications
{
	public class DeliveryNoteVM : GrasslandDetailVM<DeliveryNote>
	{
		private DelegateCommand viewInvoiceCommand;
		[Dependency]
		public CustomFieldsVM CustomFields { get; set; }
		public DeliveryNoteVM()
		{
			// Asks the base loader to include the note's DeliveryNoteLines with the model.
			includes = new string[] { "DeliveryNoteLines" };
		}
		public ICommand ViewInvoiceCommand
		{
			get
			{
				return viewInvoiceCommand ?? (viewInvoiceCommand = new DelegateCommand(ViewInvoice, CanViewInvoice));
			}
		}
		private void ViewInvoice()
		{
			UriQuery uriQuery = new UriQuery() { { "id", Model.InvoiceId.ToString() } };
			NavigationService.RequestNavigateAction(typeof(InvoiceV), uriQuery);
		}
		private bool CanViewInvoice()
		{
			if (Model != null)
			{
				int? invoiceId = Model.InvoiceId;
				// Disabled only when no model is loaded or when InvoiceId is 0.
				return (invoiceId.GetValueOrDefault() != 0) || invoiceId == null;
			}
			return false;
		}
		public override void OnNavigatedFrom(NavigationContext navigationContext)
		{
			base.OnNavigatedFrom(navigationContext);
			// Removes the menu requested in OnNavigatedTo so it does not stay up for the next
			// view.
			NavigationService.RemoveContextualMenu(typeof(DeliveryNoteActionV));
		}
		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);
			// Model is read after the base call; with no model, neither the menu nor the custom
			// fields are set up.
			if (Model != null)
			{
				var query = new UriQuery() { { "id", Model.Id.ToString() } };
				NavigationService.RequestContextualMenu(typeof(DeliveryNoteActionV), query);
				CustomFields.SetModel(Model);
			}
		}
	}
}
