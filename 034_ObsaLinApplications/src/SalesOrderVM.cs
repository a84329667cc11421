/*
 * Backs the sales order detail view by reading feature switches from configuration once at
 * construction and exposing them as flags. When navigated to with a loaded model, it sorts the
 * order lines by their Order value. It then pushes the order's currency and summary into the
 * shared summary view model, opens a contextual action menu keyed by the order id, and hands the
 * model to the custom fields view model. Leaving the view removes that menu again, so the two
 * navigation handlers work as a pair. A lazily created command opens the product editor for a
 * chosen id.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ObsaLin.Applications
{
	public class SalesOrderVM : GrasslandDetailVM<SalesOrder>
	{
		public SalesOrderVM(SummaryVM summary,IConfigurationManager configurationManager)
		{
			includes = new string[] { "SalesOrderLines" };
			Summary = summary;
			// The flags are read once here, so configuration changes made later are not reflected
			// in this instance.
			EnableSalesPerson = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable);
			SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.RecordSerialInDescription);
			EnableAttachment = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Attachment.Enable);
			EnableNote = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Note.Enable);
            EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode);
		}

		[Dependency]
		public IServiceBase<Currency> Currencies { get; set; }

		[Dependency]
		public CustomFieldsVM CustomFields { get; set; }

		//Dispaly serial no on sales order cell
		public bool SerialInDescription { get; set; }

		//Controls whether the attachment feature is visiable 
		public bool EnableAttachment { get; set; }

		//Controls whether the note feature is visiable 
		public bool EnableNote { get; set; }

		//Controls whether the sales person feature is visiable 
		public bool EnableSalesPerson { get; set; }

        public bool EnableTaxCode { get; set; }

		public SummaryVM Summary { get; set; }

		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
			base.OnNavigatedTo(navigationContext);
			if (Model != null)
			{
				// Rebuilds the lines collection sorted ascending by Order, so lines with Order 3,
				// 1, 2 become 1, 2, 3.
				Model.SalesOrderLines = new TrackableCollection<SalesOrderLine>(Model.SalesOrderLines.OrderBy(x => x.Order));
				// Currency must be assigned before the next line, which reads its
				// ForeignCurrencyId.
				Summary.Currency = Model.Currency;
				Summary.SetCurrency(Currencies.GetItem(Summary.Currency.ForeignCurrencyId.ToString(), null));
				Summary.ShowSummary(Model.Summary);
				UriQuery query = new UriQuery();
				query.Add("id", Model.Id.ToString());
				NavigationService.RequestContextualMenu(typeof(SalesOrderActionV), query);
				CustomFields.SetModel(Model);
			}
		}

		public override void OnNavigatedFrom(NavigationContext navigationContext)
		{
			base.OnNavigatedFrom(navigationContext);
			NavigationService.RemoveContextualMenu(typeof(SalesOrderActionV));
		}

		DelegateCommand<int?> viewCommand;
		public ICommand ViewCommand
		{
			get
			{
				// The command is created on first access and reused afterwards.
				return viewCommand ?? (viewCommand = new DelegateCommand<int?>(View));
			}
		}

		private void View(int? item)
		{
			// A null argument does nothing, while a value such as 42 navigates with id=42.
			if (item.HasValue)
			{
				UriQuery query = new UriQuery();
				query.Add("id", item.Value.ToString());
				NavigationService.RequestNavigateAction(typeof(ProductEditV), query);
			}
		}


	}
}
