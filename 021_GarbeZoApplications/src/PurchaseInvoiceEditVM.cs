/*
 * Edits a purchase invoice as a single amount tied to a purchase order. Selecting an order copies
 * its vendor fields into the model and sets the summary's tax table. For a new invoice it also
 * prefills Amount from the order lines. Each Amount change rebuilds the summary from one line of
 * that value. Before saving, the amount is written into the invoice's first line. After a
 * successful save, the order is marked Closed and submitted if ClosePurchaseOrder is set.
 * Navigating with a purchaseOrderId, or retrieving a stored invoice, loads the order with its
 * lines and invoices and computes CurrentBalance.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    public class PurchaseInvoiceEditVM : GrasslandEditVM<PurchaseInvoice>
    {
        [Dependency]
        public PurchaseOrderSearchVM PurchaseOrderSearch { get; set; }
        [Dependency]
        public IServiceBase<PurchaseOrder> PurchaseOrders { get; set; }

        [RaiseChanged]
        public bool ClosePurchaseOrder { get; set; }

        [RaiseChanged]
        public decimal CurrentBalance { get; set; }

        decimal amount;

        public decimal Amount
        {
            get => amount;
            set
            {
                amount = value;
                // The summary is built from a single taxable line of quantity 1, so an Amount of
                // 250 yields one line of 250 × 1.
                Summary.UpdateSummary(new List<ITaxable>() { new PurchaseInvoiceLine() { UnitValue = value, Quantity = 1 } });
                // Every Amount change clears the close flag, including changes made by the order
                // setter and by model loading.
                ClosePurchaseOrder = false;
                RaisePropertyChanged(() => Amount);
            }
        }

        PurchaseOrder selectedPurchaseOrder;

        public PurchaseOrder SelectedPurchaseOrder
        {
            get => selectedPurchaseOrder;
            set
            {
                selectedPurchaseOrder = value;
                if (selectedPurchaseOrder != null)
                {
                    Model.PurchaseOrderId = SelectedPurchaseOrder.Id;
                    Model.VendorId = selectedPurchaseOrder.VendorId;
                    Model.VendorName = selectedPurchaseOrder.VendorName;
                    Model.VendorContact = selectedPurchaseOrder.VendorContact;
                    Model.VendorFax = selectedPurchaseOrder.VendorFax;
                    Model.VendorEmail = selectedPurchaseOrder.VendorEmail;
                    // An Id of 0 marks an unsaved invoice; only then are the order's tax table and
                    // amount adopted, while a stored invoice keeps its own tax table.
                    if (Model.Id==0)
                    {
                        Model.TaxTableUsedId = selectedPurchaseOrder.TaxTableUsedId;
                        Summary.SetTaxTable(Model.TaxTableUsedId);
                        // Missing quantities or unit values count as 0. For example, lines of 2 ×
                        // 10 and 3 × 5 give an Amount of 35.
                        Amount = selectedPurchaseOrder.PurchaseOrderLines.Sum(x => (decimal)x.Quantity.GetValueOrDefault() * x.UnitValue.GetValueOrDefault());
                    }
                    else
                    {
                        Summary.SetTaxTable(Model.TaxTableUsedId);
                    }
                    // This must follow the Amount assignment above, because the Amount setter
                    // resets the flag to false.
                    ClosePurchaseOrder = true;
                }
                RaisePropertyChanged(() => SelectedPurchaseOrder);
            }
        }

        public PurchaseInvoiceEditVM(IEventAggregator eventService, IConfigurationManager configurationManager, SummaryVM summaryVM)
        {
            // The lines are loaded with the model because preSave and modelRetrieved read
            // PurchaseInvoiceLines.
            includes = new string[] { "PurchaseInvoiceLines" };
            eventService.GetEvent<ItemConfirmEvent<PurchaseOrder>>().Subscribe(purchaseOrderConfirmed);
            Summary = summaryVM;
        }

        void purchaseOrderConfirmed(PurchaseOrder item)
        {

        }

        protected override void onModelChanged(PurchaseInvoice model)
        {
            base.onModelChanged(model);
            Summary.Currency = model.Currency;
            // Resetting to 0 also rebuilds the summary and clears ClosePurchaseOrder.
            Amount =0;
        }

        [Dependency]
        public SummaryVM Summary { get; set; }

        protected override bool preSave(out bool isNew)
        {
            // Only the first line receives the amount; any further lines are left unchanged.
            if (Model.PurchaseInvoiceLines.Any())
            {
                Model.PurchaseInvoiceLines.First().UnitValue = Amount;
            }
            else
            {
                Model.PurchaseInvoiceLines.Add(new PurchaseInvoiceLine() { UnitValue = amount, Quantity = 1 });
            }

            // The tax table is taken from the summary, which the order setter keeps in step.
            Model.TaxTableUsedId = Summary.CurrentTaxTableId;
            return base.preSave(out isNew);
        }

        protected override bool postSave(Task<PurchaseInvoice> task, bool isNew)
        {
            // The order is closed only when the save finished without an exception and an order is
            // selected.
            if (task.IsCompleted && task.Exception == null && SelectedPurchaseOrder!=null)
            {
                if (ClosePurchaseOrder)
                {
                    SelectedPurchaseOrder.Status = PurchaseOrderStatus.Closed;
                    PurchaseOrders.Submit(SelectedPurchaseOrder);
                }
            }
            return base.postSave(task, isNew);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null && navigationContext.Parameters["purchaseOrderId"] != null)
            {
                SelectedPurchaseOrder = PurchaseOrderSearch.Service.GetItem(navigationContext.Parameters["purchaseOrderId"].ToString(), new string[] { "PurchaseOrderLines", "PurchaseInvoices" });
                // The balance is the order total minus the totals of invoices already recorded
                // against it, e.g. 1000 − (300 + 200) = 500.
                CurrentBalance = SelectedPurchaseOrder.Currency.Total - SelectedPurchaseOrder.PurchaseInvoices.Sum(x => x.Currency.Total);
            }
        }

        protected override void modelRetrieved(UriQuery query)
        {
            SelectedPurchaseOrder = PurchaseOrderSearch.Service.GetItemById(Model.PurchaseOrderId, new string[] { "PurchaseOrderLines", "PurchaseInvoices" });
            // Assigned after the order, this Amount clears the close flag that the order setter
            // just raised, so a retrieved invoice starts with ClosePurchaseOrder false.
            Amount = Model.PurchaseInvoiceLines.Sum(x => x.Total.GetValueOrDefault());
            CurrentBalance = SelectedPurchaseOrder.Currency.Total - SelectedPurchaseOrder.PurchaseInvoices.Sum(x => x.Currency.Total);
        }

        protected override DocumentViewData DocumentData => null;
    }
}
