using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using ObsaLin.Common;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The register itself: products go into the cart (a product already there gets one more),
    /// the payments tender the total, and paying with enough tendered saves the sale as a sales
    /// bill, prints its receipt and kitchen slips and starts a new cart.
    /// </summary>
    public partial class SalesRegisterVM
    {
        private readonly IUnityContainer vmLocator;
        private readonly string paymentMachineTag = null;

        public SalesRegisterVM(IUnityContainer container, IConfigurationManager configurationManager, IEventAggregator eventService)
        {
            this.vmLocator = container;
            this.eventService = eventService;
            this.cartItems = new ObservableCollection<CartListItem>();
            this.payments = container.Resolve<IServiceBase<PaymentMethod>>().GetCollection().OrderBy(x => x.SortOrder)
                .Select(x => new SalesPaymentVM { PaymentMethodId = x.Id, PaymentMethodName = x.Name }).ToList();
            var retail = configurationManager.Set<CRMConfiguration>();
            this.EnableCategoryPrinter = retail.Get(x => x.Retail.Category1Printer.Enable) || retail.Get(x => x.Retail.Category2Printer.Enable);
            this.slipPrinters = new Expression<Func<CRMConfiguration, CategoryPrinterConfiguration>>[] { x => x.Retail.Category1Printer, x => x.Retail.Category2Printer }
                .Select(x => container.Resolve<SlipPrinter>().Configure(x)).Where(x => x.Enable).ToList();
            this.Machine = new SmartMovStateMachine(configurationManager);
            this.SelectionGrid = container.Resolve<SelectionGridVM>();
            this.CashRegisterControl = container.Resolve<CashRegisterControlVM>();
            this.BarcodeEnterVM = container.Resolve<BarcodeEnterVM>();
            this.EnableOrderPoint = retail.Get(x => x.Retail.EnableOrderPoint);
            this.showOrderPoints(container);
        }

        /// <summary>
        /// The lines of the cart as they stand now.
        /// </summary>
        public List<CartListItem> CartItems
        {
            get { return this.cartItems.ToList(); }
        }

        public List<SalesPaymentVM> Payments
        {
            get { return this.payments; }
        }

        /// <summary>
        /// The payments made on the sale; the rest of the register calls them PaymentAdds.
        /// </summary>
        public List<SalesPaymentVM> PaymentAdds
        {
            get { return this.payments; }
        }

        public ICollectionView Products
        {
            get { return this.collectionView; }
        }

        public decimal Total
        {
            get { return this.cartItems.Sum(x => x.Total.GetValueOrDefault()); }
        }

        public decimal Tender
        {
            get { return this.tender; }
            set
            {
                this.tender = value;
                this.Change = value - this.Total;
                this.RaisePropertyChanged(() => this.Tender);
            }
        }

        /// <summary>
        /// Negative while money is still owed.
        /// </summary>
        public decimal Change
        {
            get { return this.change; }
            set
            {
                this.change = value;
                this.RaisePropertyChanged(() => this.Change);
            }
        }

        [RaiseChanged]
        public bool PendingPayment { get; set; }

        [RaiseChanged]
        public bool PaymentDone { get; set; }

        public DelegateCommand<ItemSelectionVM> SendToCartCommand
        {
            get { return this.sendToCartCommand ?? (this.sendToCartCommand = new DelegateCommand<ItemSelectionVM>(x => this.SendToCart(x.Model))); }
        }

        public DelegateCommand ClearCommand
        {
            get { return this.clearCommand ?? (this.clearCommand = new DelegateCommand(this.Clear)); }
        }

        public DelegateCommand PayCommand
        {
            get { return this.payCommand ?? (this.payCommand = new DelegateCommand(this.Pay, () => this.cartItems.Any() && !this.PendingPayment)); }
        }

        public void SendToCart(Product product)
        {
            var line = this.cartItems.FirstOrDefault(x => x.ProductId == product.Id && x.PriceAdjust == 0);
            if (line == null)
            {
                line = new CartListItem { ProductId = product.Id, ItemCode = product.ItemCode, Item = product.Name, Unit = product.TypicalUnit, UnitPrice = product.UnitPrice, TaxChargeCode = product.TaxCode, Guid = Guid.NewGuid() };
                this.cartItems.Add(line);
            }
            line.Quantity = line.Quantity + 1;
            this.refreshTotals();
        }

        public void Clear()
        {
            this.cartItems.Clear();
            this.payments.ForEach(x => { x.Amount = 0; x.Reference = null; });
            this.refreshTotals();
        }

        /// <summary>
        /// The amount just entered on one payment method: the tender is the sum of all of them.
        /// </summary>
        public void CalculatePayment(SalesPaymentVM payment)
        {
            this.Tender = this.payments.Sum(x => x.Amount);
        }

        /// <summary>
        /// Pays when the tender covers the total; a registered payment machine collects what is
        /// still owed instead.
        /// </summary>
        public void Pay()
        {
            var salesBill = new SalesBill();
            if (this.vmLocator.IsRegistered<IPaymentMachine>(this.paymentMachineTag))
            {
                this.HandlePaymentMachines(salesBill);
                return;
            }
            if (this.Change < 0)
                return;
            var cart = this.cartItems.ToList();
            var bill = this.submitPayment();
            if (bill != null && this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Retail.EnablePOSDevices))
            {
                this.ReceiptTextPrinter.Print(bill);
                this.printSlip(cart, bill.Document.DocumentId);
            }
        }

        /// <summary>
        /// Saves the cart and its payments as a sales bill (its summary: the total, then each
        /// payment) and starts a new cart; the saved bill becomes LastTransaction.
        /// </summary>
        private SalesBill submitPayment()
        {
            var salesBill = new SalesBill { Currency = new GrasslandCurrency(), Summary = new List<TaxChargeItem> { new TaxChargeItem { Name = "Total", Total = this.Total, FinalAmount = true } } };
            salesBill.Document.Date = DateTime.Now;
            this.HandlePaymentCommit(salesBill);
            var saved = this.SalesBillService.Submit(salesBill);
            this.LastTransaction = saved;
            this.Clear();
            return saved;
        }

        private void printSlip(List<CartListItem> items, string documentId)
        {
            this.slipPrinters.ForEach(x => x.Print(items, documentId));
        }

        private void refreshTotals()
        {
            this.RaisePropertyChanged(() => this.CartItems);
            this.RaisePropertyChanged(() => this.Total);
            this.Tender = this.payments.Sum(x => x.Amount);
            this.PayCommand.RaiseCanExecuteChanged();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Lists the products for sale each time the register opens.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.products = this.ProductService.GetCollection().Select(x => new ItemSelectionVM { Model = x }).ToList();
            this.collectionView = CollectionViewSource.GetDefaultView(this.products);
            this.RaisePropertyChanged(() => this.Products);
        }

        public void Dispose()
        {
            // Nothing here starts the keyboard hook; the reference is dropped.
            this.hookListener = null;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
