/*
 * Two document view models follow the same path. The constructor names the related data to load
 * with the document, and the base navigation loads the Model. The override then sorts the lines by
 * Order, hands the currency and totals to the shared summary, and requests the document's action
 * tab with its id. Leaving the view removes that tab.
 */
using System.Linq;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Shows one quotation with its lines in their stored order and its totals; its action tab is
    /// shown while it is open.
    /// </summary>
    public class QuotationVM : CRMDocumentViewVM<Quotation>
    {
        public QuotationVM(SummaryVM summary)
        {
            // Include paths for the lines; the cash bill below also takes its receipts together
            // with their payment methods.
            this.includes = new[] { "QuotationLines" };
            this.Summary = summary;
        }

        public SummaryVM Summary { get; set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The base call must come first, since it sets Model; when nothing was loaded, the
            // lines, summary and tab are left alone.
            base.OnNavigatedTo(navigationContext);
            if (this.Model != null)
            {
                // The collection is replaced by a new one in Order, so the view lists the lines as
                // stored rather than as loaded.
                this.Model.QuotationLines = new TrackableCollection<QuotationLine>(this.Model.QuotationLines.OrderBy(x => x.Order));
                this.Summary.Currency = this.Model.Currency;
                this.Summary.ShowSummary(this.Model.Summary);
                this.NavigationService.RequestContextualMenu(typeof(QuotationActionV), new UriQuery { { "id", this.Model.Id.ToString() } });
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removal runs even when no tab was requested because Model was null.
            this.NavigationService.RemoveContextualMenu(typeof(QuotationActionV));
        }
    }

    /// <summary>
    /// Shows one cash bill with its lines in their stored order, its payments and its totals; its
    /// action tab is shown while it is open.
    /// </summary>
    public class CashBillVM : CRMDocumentViewVM<CashBill>
    {
        public CashBillVM(SummaryVM summary)
        {
            // The receipts come with their payment methods, one level deeper than the lines.
            this.includes = new[] { "CashBillLines", "CashBillReceipts.PaymentMethod" };
            this.Summary = summary;
        }

        public SummaryVM Summary { get; set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (this.Model != null)
            {
                // Same reordering as for quotations, so the lines show in stored order.
                this.Model.CashBillLines = new TrackableCollection<CashBillLine>(this.Model.CashBillLines.OrderBy(x => x.Order));
                this.Summary.Currency = this.Model.Currency;
                this.Summary.ShowSummary(this.Model.Summary);
                this.NavigationService.RequestContextualMenu(typeof(CashBillActionV), new UriQuery { { "id", this.Model.Id.ToString() } });
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            this.NavigationService.RemoveContextualMenu(typeof(CashBillActionV));
        }
    }
}
