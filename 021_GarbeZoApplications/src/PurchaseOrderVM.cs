/*
 * Shows one purchase order as read-only detail and fills a summary panel with its totals in the
 * order's currency once the order has loaded.
 */
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Read-only purchase order: the order with its lines, and its totals in the order's
    /// currency.
    /// </summary>
    public class PurchaseOrderVM : GrasslandDetailVM<PurchaseOrder>
    {
        public SummaryVM Summary { get; set; }

        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        public PurchaseOrderVM(SummaryVM summaryVM)
        {
            // Loads the order's lines together with the order, so the detail view can show them
            // without a separate request.
            includes = new string[] { "PurchaseOrderLines" };
            Summary = summaryVM;
        }

        protected override void modelRetrieved(UriQuery query)
        {
            // No order was found, so the summary is left as it was.
            if (Model == null)
                return;
            Summary.Currency = Model.Currency;
            // The foreign currency is looked up by the id held on the order's currency. So the
            // currency must be set on the summary before SetCurrency, and both must happen before
            // ShowSummary.
            Summary.SetCurrency(Currencies.GetItemById(Summary.Currency.ForeignCurrencyId));
            Summary.ShowSummary(Model.Summary);
        }
    }
}
