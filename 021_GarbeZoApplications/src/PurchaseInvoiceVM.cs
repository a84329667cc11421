/*
 * Shows a single purchase invoice, loaded with its PurchaseOrder. It passes the invoice's currency
 * and summary figures to the injected SummaryVM. After navigation, when a model is present, it
 * asks for a PurchaseInvoiceActionV contextual menu keyed by the invoice id.
 */
using System.Windows;
using Xceed.Wpf.Toolkit;
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Data.SqlClient;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Enterprise.Applications;
using Grassland.Foundation.DTO;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;

namespace GarbeZo.Applications {
    public class PurchaseInvoiceVM : WorkVM<PurchaseInvoice> {
        public SummaryVM Summary { get; set; }

        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        public PurchaseInvoiceVM(SummaryVM summaryVM) {
            // Set in the constructor so the base retrieval loads the PurchaseOrder navigation with
            // the invoice.
            includes = new string[] { "PurchaseOrder" };
            Summary = summaryVM;
        }

        protected override void modelRetrieved(UriQuery query) {
            Summary.Currency = Model.Currency;
            // Summary.Currency is assigned first because its ForeignCurrencyId drives the lookup;
            // the looked-up currency is passed to SetCurrency as returned.
            Summary.SetCurrency(Currencies.GetItemById(Summary.Currency.ForeignCurrencyId));
            Summary.ShowSummary(Model.Summary);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext) {
            base.OnNavigatedTo(navigationContext);

            // The model can be null when nothing was loaded, and the contextual menu is then
            // skipped.
            if (this.Model != null) {
                var uriQuery = new UriQuery();
                uriQuery.Add("id", this.Model.Id.ToString());

                NavigationService.RequestContextualMenu(typeof(PurchaseInvoiceActionV), uriQuery);
            }
        }

    }
}
