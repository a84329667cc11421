/*
 * View model for the price history screen. On navigation it loads the product and customer named
 * by the query parameters for display and fetches the matching price protection items. Its
 * document command opens the detail view that fits a history entry's document type. The services
 * and the navigation service are injected by Unity through [Dependency] properties.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
	[QuickPropertyChanged]
	public class PriceHistoryVM : NotificationObject, INavigationAware
	{
		private DelegateCommand<EntityLink> viewDocumentCommand;
		[Dependency]
		public IServiceBase<Product> Products { get; set; }
		[Dependency]
		public IServiceBase<Customer> Customers { get; set; }
		[Dependency]
		public IServiceBase<PriceProtectionItem> PriceProtectionItems { get; set; }

		[RaiseChanged]
		public System.Collections.Generic.List<PriceProtectionItem> PriceHistories { get; set; }
		[RaiseChanged]
		public Product Product { get; set; }
		[RaiseChanged]
		public Customer Customer { get; set; }
		[Dependency]
		public GrasslandNavigationService NavigationService { get; set; }
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Returning true lets Prism reuse this instance for any navigation to the view instead
			// of creating a new one.
			return true;
		}
		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}
		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			if (navigationContext != null)
			{
				// A missing parameter leaves the Product or Customer from an earlier navigation in
				// place.
				if (navigationContext.Parameters["id"] != null)
				{
					this.Product = Products.GetItemById(Convert.ToInt32(navigationContext.Parameters["id"]));
				}
				if (navigationContext.Parameters["customerId"] != null)
				{
					this.Customer = Customers.GetItemById(Convert.ToInt32(navigationContext.Parameters["customerId"]));
				}
				// The whole navigation query string, not the parsed ids, is handed to
				// GetCollection, so the filtering of the histories is up to that service.
				this.PriceHistories = PriceProtectionItems.GetCollection(navigationContext.Parameters.ToString()).ToList();
			}
		}
		public virtual void OnPropertyChanged(string propertyName)
		{
			this.RaisePropertyChanged(propertyName);
		}
		public string ViewName { get { return "Price Histories"; } }

		public ICommand ViewDocumentCommand
		{
			get
			{
				return viewDocumentCommand ?? (viewDocumentCommand = new DelegateCommand<EntityLink>(ViewDocument, CanViewDocument));
			}
		}
		private void ViewDocument(EntityLink link)
		{
			var query = new Microsoft.Practices.Prism.UriQuery() { { "id", link.LinkedId.ToString() } };
			// Two type names lead to the credit note view; any other unlisted type name does
			// nothing.
			switch (link.TypeName)
			{
				case "Quotation":
					NavigationService.RequestNavigateAction(typeof(QuotationV), query);
					break;
				case "Credit Note (Sales Return)":
				case "CreditNote":
					NavigationService.RequestNavigateAction(typeof(CreditNoteV), query);
					break;
				case "SalesProtection":
					NavigationService.RequestNavigateAction(typeof(SalesProtectionV), query);
					break;
				case "Invoice":
					NavigationService.RequestNavigateAction(typeof(InvoiceV), query);
					break;
			}
		}
		private bool CanViewDocument(EntityLink link)
		{
			// Always enabled, so every link is accepted, including ones whose type has no case.
			return true;
		}
	}
}
