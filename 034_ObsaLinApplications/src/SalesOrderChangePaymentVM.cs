/*
 * Edits how a sales order's deposit is split across payment methods. The constructor builds one
 * SalesOrderPaymentVM row for each payment method the service returns. onModelChanged copies the
 * order's saved receipts onto those rows, and OnNavigatedTo prepares the order lines, the summary
 * currency and the contextual menu. MakePaymentCommand fills a row with the deposit still
 * unallocated. preSave rebuilds the order's receipts from the rows and refuses to save unless the
 * row values add up to the summary's Deposit total.
 */
using System.Windows.Input;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
#pragma warning disable 1591

namespace ObsaLin.Applications
{
    /// <summary>
    /// Every row in SalesOrderReceipts is matched to the order's receipts by PaymentMethodId, so
    /// that id has to be unique per row.
    /// </summary>
    public class SalesOrderChangePaymentVM : GrasslandEditVM<SalesOrder>
    {
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        [Dependency]
        public CustomFieldsVM CustomFields { get; set; }

        public bool SerialInDescription { get; set; }

        public bool EnableAttachment { get; set; }

        public bool EnableNote { get; set; }

        public bool EnableSalesPerson { get; set; }

        public bool EnableTaxCode { get; set; }

        public SummaryVM Summary { get; set; }

        public List<SalesOrderPaymentVM> SalesOrderReceipts { get; set; }

        public SalesOrderChangePaymentVM(SummaryVM summary, IConfigurationManager configurationManager, IUnityContainer container)
        {
            // Loads the order lines and the receipts with their payment method, because the
            // navigation and save steps below read both.
            includes = new[] { "SalesOrderLines", "SalesOrderReceipts.PaymentMethod" };
            Summary = summary;
            EnableSalesPerson = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable);
            SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.RecordSerialInDescription);
            EnableAttachment = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Attachment.Enable);
            EnableNote = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Note.Enable);
            EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode);
            // Produces one row per payment method, each starting with a zero value, so the grid
            // lists every method even when the order has no receipt for it.
            SalesOrderReceipts = container.Resolve<IServiceBase<PaymentMethod>>().GetCollection().Select(x => new SalesOrderPaymentVM() { PaymentMethodId = x.Id, PaymentMethod = x.Name }).ToList();
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (Model != null)
            {
                // Replaces the line collection with a copy sorted by Order, so lines display in
                // their stored sequence whatever order they were loaded in.
                Model.SalesOrderLines = new TrackableCollection<SalesOrderLine>(Model.SalesOrderLines.OrderBy(x => x.Order));
                Summary.Currency = Model.Currency;
                // The summary takes the order's currency, and its foreign currency is looked up by
                // ForeignCurrencyId.
                Summary.SetCurrency(Currencies.GetItem(Summary.Currency.ForeignCurrencyId.ToString()));
                Summary.ShowSummary(Model.Summary);
                var query = new UriQuery();
                query.Add("id", Model.Id.ToString());
                // Opens the sales order action menu for this order's id; OnNavigatedFrom removes
                // it again.
                NavigationService.RequestContextualMenu(typeof(SalesOrderActionV), query);
                CustomFields.SetModel(Model);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(SalesOrderActionV));
        }

        protected override bool preSave(out bool isNew)
        {
            if (Model.Id != 0)
            {
                // For a saved order, the existing receipts are cleared first, so the order ends up
                // holding exactly the rows below. ToList takes a copy so the collection is not
                // changed while it is being enumerated.
                Model.SalesOrderReceipts.ToList().ForEach(x => Model.SalesOrderReceipts.Remove(x));
            }
            // Only rows with a nonzero value become receipts; a row left at 0 adds nothing.
            SalesOrderReceipts.Where(x => x.UnitValue != 0).Select(x => new SalesOrderReceipt() { SalesOrderId = Model.Id, PaymentMethodId = x.PaymentMethodId, UnitValue = x.UnitValue, PaymentDetail = x.PaymentDetail }).ToList().ForEach(x => Model.SalesOrderReceipts.Add(x));
            var depositItem = Summary.Items.SingleOrDefault(x => x.Name == "Deposit");
            // If there is no Deposit item, or its Total is null, the expected value is 0.
            decimal depositVal = depositItem != null ? depositItem.Total ?? 0 : 0;
            var unitVal = SalesOrderReceipts.Sum(x => x.UnitValue);
            // For example, with a deposit of 100, cash 60 plus card 40 passes, but cash 60 alone
            // fails. When the check fails, isNew is false and the save stops.
            if (unitVal != depositVal)
            {
                InteractionService.Error(string.Format("Unit Value must same vith deopsit"), string.Format("Invalid Value"));
                isNew = false;
                return false;
            }
            return base.preSave(out isNew);
        }

        protected override void onModelChanged(SalesOrder model)
        {
            base.onModelChanged(model);
            if (model != null)
            {
                // Assumes each saved receipt's payment method matches exactly one row built in the
                // constructor.
                model.SalesOrderReceipts.ToList().ForEach(x =>
                {
                    SalesOrderReceipts.SingleOrDefault(y => y.PaymentMethodId == x.PaymentMethodId).PaymentDetail = x.PaymentDetail;
                    SalesOrderReceipts.SingleOrDefault(y => y.PaymentMethodId == x.PaymentMethodId).UnitValue = x.UnitValue;
                });
            }
        }

        private DelegateCommand<int?> viewCommand;
        public ICommand ViewCommand
        {
            // The command is created on first access and then reused.
            get { return viewCommand ?? (viewCommand = new DelegateCommand<int?>(View)); }
        }

        private void View(int? item)
        {
            // A null id does nothing; otherwise the product editor opens for that id.
            if (item.HasValue)
            {
                var query = new UriQuery();
                query.Add("id", item.Value.ToString());
                NavigationService.RequestNavigateAction(typeof(ProductEditV), query);
            }
        }

        DelegateCommand<SalesOrderPaymentVM> makePaymentCommand;
        public ICommand MakePaymentCommand
        {
            get { return makePaymentCommand ?? (makePaymentCommand = new DelegateCommand<SalesOrderPaymentVM>(makePayment, canMakePayment)); }
        }

        private void makePayment(SalesOrderPaymentVM item)
        {
            // Acts only when some summary item is marked FinalAmount and a Deposit item exists.
            if (Summary.Items != null && Summary.Items.Any(x => x.FinalAmount))
            {
                var depositItem = Summary.Items.SingleOrDefault(x => x.Name == "Deposit");
                if (depositItem != null)
                {
                    var otherReceipt = SalesOrderReceipts.Except(new List<SalesOrderPaymentVM>() { item });
                    var otherReceiptTotal = otherReceipt.Sum(x => x.UnitValue);
                    // Sets the row to the remainder of the deposit. For example, a deposit of 100
                    // with 30 on other rows gives 70, and a negative result is kept as it is.
                    var newVal = depositItem.Total.GetValueOrDefault() - otherReceiptTotal;
                    item.UnitValue = newVal;
                }
            }
        }

        private bool canMakePayment(SalesOrderPaymentVM item)
        {
            // Always returns true, so the command can run for any row.
            return true;
        }
    }
}
