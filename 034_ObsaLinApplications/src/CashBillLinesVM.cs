/*
 * Keeps a cash bill's editable lines and its per-payment-method receipt amounts in step with the
 * bill model. When a line's item code or product changes, the line goes to a background worker
 * that looks up the product, fills in description, price, unit and tax code, then applies serial
 * tracking, customer price protection and stock quantity before totals are recomputed. Lookups run
 * one at a time: requests made while the worker is busy wait in a queue that the completion
 * handler drains in order. Totals come from the injected summary view model, and for a new bill
 * the final amount is placed on the first receipt. Model must be set before lines are added or
 * removed.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Interaction;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    [AutoCommands]
    public class CashBillLinesVM : NotificationObject
    {

        /// <summary>
        /// Read once in the constructor from the CRM pricing settings. When true and the bill has a
        /// customer, loading or linking a line replaces its unit value with the newest price
        /// protection entry.
        /// </summary>
        bool autoPriceProtection;

        /// <summary>
        /// Read once in the constructor. When true, stock queries in updateStockQuantity also ask
        /// for related stock with related=true.
        /// </summary>
        bool enableBaseProduct;

        /// <summary>
        /// Rebuilds the line view models in saved order, then for each line with a product
        /// re-applies serial tracking, customer price protection and stock level; receipts are then
        /// filled per payment method. CashBillReceipts and Summary must already be set, and every
        /// saved receipt's PaymentMethodId must match exactly one listed method or SingleOrDefault
        /// yields null or throws. Lines built here get the ItemChanged and PriceChanged handlers (after
        /// the price protection, and taken off the lines they replace), so editing them relinks the
        /// product and checks the price against cost.
        /// </summary>
        public CashBill Model { get { return model; } set { model = value; if (CashBillLines != null) CashBillLines.ToList().ForEach(x => { x.ItemChanged -= lineVM_ItemChanged; x.PriceChanged -= lineVM_PriceChanged; }); CashBillLines = new ObservableCollection<CashBillLineVM>((from x in model.CashBillLines select new CashBillLineVM(x)).OrderBy(x => x.Model.Order)); CashBillLines.Where(x => x.Model.ProductId.HasValue).ToList().ForEach(x => { var product = Products.GetItemById(x.Model.ProductId.Value); if (SerialTrackingInCashBill && product.Type.HasFlag(ProductType.SerialTracking)) { x.SerialTracking = true; x.RefreshSerialRequirement(); } if (autoPriceProtection) { if (Model.CustomerId.HasValue) { autoPriceProtectionMechanism(product.Id, x); } } if (ProcessInventory && product.Type.HasFlag(ProductType.Physical)) { updateStockQuantity(x); } }); CashBillLines.ToList().ForEach(x => { x.ItemChanged += lineVM_ItemChanged; x.PriceChanged += lineVM_PriceChanged; }); model.CashBillReceipts.ToList().ForEach(x => { CashBillReceipts.SingleOrDefault(y => y.PaymentMethodId == x.PaymentMethodId).PaymentDetail = x.PaymentDetail; CashBillReceipts.SingleOrDefault(y => y.PaymentMethodId == x.PaymentMethodId).UnitValue = x.UnitValue; }); Summary.Currency = model.Currency; RaisePropertyChanged(() => Model); } } private CashBill model;

        /// <summary>
        /// Serves three lookups: by id, by ItemCode filter in linkWorker_DoWork, and the five-item
        /// search in listWorker_DoWork.
        /// </summary>
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        /// <summary>
        /// Queried with product and customer for a protected price, and with the cost flag for the
        /// below-cost check in lineVM_PriceChanged.
        /// </summary>
        [Dependency]
        public IServiceBase<PriceProtectionItem> PriceProtectionItems { get; set; }

        /// <summary>
        /// The constructor reads settings from its own parameter. This injected instance is used
        /// later, by updateStockQuantity and MultiStore, and is read again on every call.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        /// <summary>
        /// Used only to resolve the stock unit service when refreshing a line's current quantity.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Set from the CRM cash bill settings in the constructor. Only physical products get a
        /// stock quantity refresh, and only when this is true.
        /// </summary>
        public bool ProcessInventory { get; set; }

        public bool EnableTaxCode { get; set; }

        /// <summary>
        /// Holds one entry per payment method, in SortOrder order, built in the constructor. The
        /// Model setter copies saved amounts into it, while UpdateTotal and makePayment overwrite
        /// UnitValue.
        /// </summary>
        public List<CashBillPaymentVM> CashBillReceipts { get; set; }

        /// <summary>
        /// Builds a query from the product id and Model.CustomerId.Value, so callers must check
        /// that CustomerId has a value first. The newest entry by CreatedOn wins: entries of 10.00
        /// and then 9.50 give 9.50. With no entries the line's price and HasPriceHistory are left
        /// as they were.
        /// </summary>
        private void autoPriceProtectionMechanism(int productId, CashBillLineVM line)
        {
            var priceProtectionItemItemsQuery = new UriQuery();
            priceProtectionItemItemsQuery.Add("id", productId.ToString());
            priceProtectionItemItemsQuery.Add("customerId", Model.CustomerId.Value.ToString());
            var priceProtectionItems = PriceProtectionItems.GetCollection(priceProtectionItemItemsQuery.ToString());
            if (priceProtectionItems.Any())
            {
                // Callers run this after any list price has been written, so the protected price
                // replaces the list price.
                line.Model.UnitValue = priceProtectionItems.OrderByDescending(x => x.CreatedOn).First().UnitValue;
                line.HasPriceHistory = true;
            }
        }

        /// <summary>
        /// Parallel to Model.CashBillLines. Add, AddExtra, AddLine and Remove change both
        /// collections together, and the Model setter replaces this collection as a whole.
        /// </summary>
        [RaiseChanged]
        public ObservableCollection<CashBillLineVM> CashBillLines { get; set; }
        public virtual void OnPropertyChanged(string propertyName) { RaisePropertyChanged(propertyName); }

        /// <summary>
        /// Given the bill's currency and line list. Its FinalAmount items supply the payable total
        /// that receipts and payments use.
        /// </summary>
        public SummaryVM Summary { get; set; }

        public CashBillLineVM SelectedLine { get; set; }

        /// <summary>
        /// Turns on the below-cost alert in lineVM_PriceChanged and is read once in the
        /// constructor.
        /// </summary>
        bool warningAgainstStandardCost;

        public bool SerialTrackingInCashBill { get; set; }

        /// <summary>
        /// Reads settings through the configurationManager parameter because injected properties
        /// such as ConfigurationManager are filled only after the constructor runs. Wires both
        /// workers, picks a default tax table, caches the feature flags and builds the receipt
        /// list.
        /// </summary>
        public CashBillLinesVM(IUnityContainer container, IEventAggregator eventService, SummaryVM summaryVM, IConfigurationManager configurationManager)
        {
            linkWorker.DoWork += linkWorker_DoWork;
            linkWorker.RunWorkerCompleted += linkWorker_RunWorkerCompleted;
            listWorker.DoWork += listWorker_DoWork;
            listWorker.RunWorkerCompleted += listWorker_RunWorkerCompleted;
            Summary = summaryVM;
            // When no tax table selection exists, default-table selection and recalculation on tax
            // table change are skipped.
            if (Summary.TaxTableSelection != null)
            {
                // Recomputes totals whenever the user picks another tax table.
                Summary.TaxTableSelection.TaxTableChanged += TaxTableSelection_TaxTableChanged;
                string defaultTable = configurationManager.Set<TaxChargeDiscountConfiguration>().Get(x => x.DefaultTables.CashBillSummaryTable);
                if (!String.IsNullOrEmpty(defaultTable))
                {
                    // Matched by name. A configured name that is not in the list leaves the
                    // current selection, and two tables with the same name make SingleOrDefault
                    // throw.
                    var taxTable = Summary.TaxTableSelection.TaxTableList.SingleOrDefault(x => x.Name == defaultTable);
                    if (taxTable != null)
                    {
                        Summary.TaxTableSelection.SelectedTaxTable = taxTable;
                    }
                }
            }
            warningAgainstStandardCost = configurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.WarningAgainstStandardCost);
            SerialTrackingInCashBill = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.SerialTrackingInCashBill);
            ProcessInventory = configurationManager.Set<CRMConfiguration>().Get(x => x.CashBill.ProcessInventory);
            EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode);

            autoPriceProtection = configurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.AutoPriceProtection);
            enableBaseProduct = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.EnableBaseProduct);
            // Every payment method gets an entry, in SortOrder order, holding only its id and name
            // until amounts are filled in.
            CashBillReceipts = container.Resolve<IServiceBase<PaymentMethod>>().GetCollection().OrderBy(x => x.SortOrder).Select(x => new CashBillPaymentVM { PaymentMethodId = x.Id, PaymentMethod = x.Name }).ToList();
            CashBillReceipts.ForEach(x => { x.PropertyChanged += payment_PropertyChanged; });
        }

        private void TaxTableSelection_TaxTableChanged(TaxTable obj)
        {
            UpdateTotal();
        }

        void payment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// If the search failed, the suggestion list becomes empty instead of keeping older
        /// results.
        /// </summary>
        void listWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ItemList = e.Error == null ? e.Result as IEnumerable : new List<object>();
        }

        /// <summary>
        /// Runs on a background thread and returns at most five products matched on ItemCode by the
        /// typed text.
        /// </summary>
        void listWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var result = Products.Query(new QueryModel { PageSize = 5, Type = "ItemCode", SearchText = e.Argument.ToString() });
            e.Result = result.List;
        }

        /// <summary>
        /// Only one product lookup runs at a time. LinkItem queues further lines, and
        /// linkWorker_RunWorkerCompleted starts the next one.
        /// </summary>
        readonly BackgroundWorker linkWorker = new BackgroundWorker();
        readonly BackgroundWorker listWorker = new BackgroundWorker();

        /// <summary>
        /// Runs when a lookup finishes. On error it clears the busy flag of the line being linked
        /// and moves to the next queued line. On success it fills in the line, or clears it when no
        /// product matched, then recomputes totals and starts the next queued line, so the queue
        /// empties in first-in first-out order.
        /// </summary>
        void linkWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // The failed lookup left no result tuple, so linkingLine, recorded in DoWork, is
                // the only way to reach the line.
                linkingLine.IsBusy = false;
                if (linkQueue.Any())
                    linkWorker.RunWorkerAsync(linkQueue.Dequeue());
                return;
            }
            var product = (e.Result as Tuple<Product, CashBillLineVM>).Item1;
            var container = (e.Result as Tuple<Product, CashBillLineVM>).Item2;
            container.IsBusy = false;
            if (product != null)
            {
                // The name and description are joined with a newline, so a product named Bolt with
                // description M6 shows as two lines.
                container.Model.Description = product.Name + Environment.NewLine + product.Description;
                container.Model.Item = product.ItemCode;
                container.Model.UnitValue = product.UnitPrice;
                container.Model.ProductId = product.Id;
                // A unit the user has already typed is kept; the product's typical unit fills only
                // an empty one.
                container.Model.Unit = String.IsNullOrEmpty(container.Model.Unit) ? product.TypicalUnit : container.Model.Unit;
                container.Model.TaxChargeCode = product.TaxCode;
                if (SerialTrackingInCashBill)
                {
                    // With serial tracking in cash bills turned off, the line's SerialTracking
                    // flag is left unchanged.
                    container.SerialTracking = product.Type.HasFlag(ProductType.SerialTracking);
                }
                if (autoPriceProtection)
                {
                    // This check keeps the CustomerId.Value inside autoPriceProtectionMechanism
                    // from throwing.
                    if (Model.CustomerId != null)
                    {
                        autoPriceProtectionMechanism(product.Id, container);
                    }
                }
                // Stock is refreshed only for physical products when inventory processing is
                // turned on.
                if (ProcessInventory && product.Type.HasFlag(ProductType.Physical))
                {
                    updateStockQuantity(container);
                }
            }
            else
            {
                // No matching product: price, quantity, product link, tax code and both flags are
                // cleared. The typed Item and the Unit stay, so the user can correct the code.
                container.Model.Description = String.Empty;
                container.Model.Quantity = null;
                container.Model.UnitValue = null;
                container.Model.ProductId = null;
                container.HasPriceHistory = false;
                container.SerialTracking = false;
                container.Model.TaxChargeCode = null;
            }
            // Runs for both outcomes, since price and quantity may have changed either way.
            UpdateTotal();
            if (linkQueue.Any())
            {
                linkWorker.RunWorkerAsync(linkQueue.Dequeue());
            }
        }

        /// <summary>
        /// Does something only when quantity storing is set to Stock and the line has a product. It
        /// sums Quantity over the product's stock units, filtered by store when the bill has one.
        /// Units holding 3 and 5 give CurrentQuantity 8, and no units give 0. Under any other
        /// storing setting CurrentQuantity is left unchanged.
        /// </summary>
        void updateStockQuantity(CashBillLineVM lineVM)
        {
            var quantityStoring = ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.QuantityStoring);
            if (quantityStoring == StockQuantityStoring.Stock)
            {
                if (lineVM.Model.ProductId != null)
                {
                    var stockUnitService = Container.Resolve<ICollectionService<StockUnit>>();
                    var stockUnitsQuery = new UriQuery();
                    stockUnitsQuery.Add("productId", lineVM.Model.ProductId.Value.ToString());
                    if (Model.StoreId != null)
                    {
                        stockUnitsQuery.Add("storeId", Model.StoreId.Value.ToString());
                    }
                    if (enableBaseProduct)
                    {
                        stockUnitsQuery.Add("related", "true");
                    }
                    var stockUnits = stockUnitService.GetCollection(stockUnitsQuery.ToString());
                    lineVM.CurrentQuantity = stockUnits.Sum(y => y.Quantity);
                }
            }
        }

        /// <summary>
        /// When the cost warning is turned on and the line has a product, fetches the product's
        /// cost entry and raises an alert if the entered price is lower. A cost of 12 with a price
        /// of 10 alerts, and 12 or more does not.
        /// </summary>
        void lineVM_PriceChanged(CashBillLineVM lineVM)
        {
            if (warningAgainstStandardCost)
            {
                if (lineVM.Model.ProductId != null)
                {
                    var priceProtectionItemUriQuery = new UriQuery();
                    priceProtectionItemUriQuery.Add("id", lineVM.Model.ProductId.ToString());
                    priceProtectionItemUriQuery.Add("cost", "cost");
                    var product = PriceProtectionItems.GetItem(priceProtectionItemUriQuery.ToString());
                    // A lifted comparison with a null price is false, so a cleared price never
                    // alerts.
                    if (lineVM.Model.UnitValue < product.UnitValue && lineVM.Model.UnitValue != null)
                    {
                        InteractionService.Raise(new Alert { Title = "Price Alert", Content = lineVM.Model.Item + "'s Price entered is lowered than Cost!" });
                    }
                }
            }
        }
        /// <summary>
        /// Runs on a background thread. It records the line for the error path and marks it busy. A
        /// line with a product but no item code, such as one picked from the product list, is
        /// looked up by id, and every other line by its exact ItemCode.
        /// </summary>
        void linkWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var container = e.Argument as CashBillLineVM;
            linkingLine = container;
            container.IsBusy = true;
            Product product;
            if (container.Model.ProductId != null && String.IsNullOrEmpty(container.Model.Item))
            {
                product = Products.GetItem(container.Model.ProductId.Value.ToString());
            }
            else
            {
                // Single quotes are doubled before the code goes into the filter text, so AB'1
                // becomes AB''1. No match gives null, which clears the line, and more than one
                // match makes SingleOrDefault throw, which takes the error path.
                product = Products.GetCollection(String.Format("it.ItemCode = '{0}'", (container.Model.Item ?? String.Empty).Replace("'", "''"))).SingleOrDefault();
            }
            e.Result = new Tuple<Product, CashBillLineVM>(product, container);
        }

        public ICommand AddCommand
        {
            get { return addCommand ?? (addCommand = new DelegateCommand(Add, CanAdd)); }
        }

        public void Add()
        {
            var newLine = new CashBillLine { No = Model.CashBillLines.Count(x => x.No != null) + 1, Quantity = 1 };
            Model.CashBillLines.Add(newLine);
            var newLineVM = new CashBillLineVM(newLine);
            CashBillLines.Add(newLineVM);
            newLineVM.ItemChanged += lineVM_ItemChanged;
            newLineVM.PriceChanged += lineVM_PriceChanged;

        }
        bool CanAdd()
        {
            return true;
        }

        DelegateCommand addCommand;
        public ICommand AddExtraCommand
        {
            get { return addExtraCommand ?? (addExtraCommand = new DelegateCommand(AddExtra, CanAddExtra)); }
        }

        DelegateCommand addExtraCommand;

        /// <summary>
        /// Extra lines have no number or quantity, and Remove's renumbering skips them.
        /// </summary>
        void AddExtra()
        {
            var newLine = new CashBillLine();
            Model.CashBillLines.Add(newLine);
            var newLineVM = new CashBillLineVM(newLine);
            CashBillLines.Add(newLineVM);
            newLineVM.ItemChanged += lineVM_ItemChanged;
            newLineVM.PriceChanged += lineVM_PriceChanged;
        }
        bool CanAddExtra()
        {
            return true;
        }
        public ICommand RemoveCommand
        {
            get { return removeCommand ?? (removeCommand = new DelegateCommand<CashBillLineVM>(Remove, CanRemove)); }
        }

        DelegateCommand<CashBillLineVM> removeCommand;

        /// <summary>
        /// Takes the line out of both collections and records the removal through
        /// Model.EntityHandler under the CashBillLines property name. It then detaches the handlers
        /// so later edits to the removed line trigger nothing, renumbers, and recomputes totals.
        /// </summary>
        void Remove(CashBillLineVM item)
        {
            CashBillLines.Remove(item);
            Model.CashBillLines.Remove(item.Model);
            Model.EntityHandler.RecordRemovalFromCollectionProperties("CashBillLines", item.Model);
            item.ItemChanged -= lineVM_ItemChanged;
            item.PriceChanged -= lineVM_PriceChanged;
            // Only numbered lines are renumbered, in list sequence, so after removing line 2 of
            // 1,2,3 the rest become 1,2; extra lines from AddExtra stay unnumbered.
            var numberedLines = CashBillLines.Select(x => x.Model).Where(x => x.No.HasValue).ToList();
            numberedLines.ForEach(x => x.No = numberedLines.IndexOf(x) + 1);
            UpdateTotal();
        }

        [AutoCommand]
        void removeMultiple(IList item)
        {
            if (item == null)
                return;
            var items = item.OfType<CashBillLineVM>().ToList();
            items.ForEach(x => Remove(x));
        }
        /// <summary>
        /// False for a null line, and false while a product lookup is running.
        /// </summary>
        bool CanRemove(CashBillLineVM item)
        {
            return item != null && !linkWorker.IsBusy;
        }

        void lineVM_ItemChanged(CashBillLineVM line)
        {
            LinkItem(line);
        }

        /// <summary>
        /// Clears suggestions first. If a search is already running, the new text is dropped, not
        /// queued as LinkItem does with lines.
        /// </summary>
        public void Query(string text)
        {
            ItemList = null;
            if (!listWorker.IsBusy)
                listWorker.RunWorkerAsync(text);
        }
        IEnumerable itemList;
        public IEnumerable ItemList
        {
            get { return itemList; }
            set
            {
                itemList = value;
                RaisePropertyChanged(() => ItemList);
            }
        }

        // 等待时的Message文本
        public IEnumerable WaitingMessage { get { return new List<string> { "Please wait" }; } }

        /// <summary>
        /// Lines waiting for a lookup, in request order. A line edited twice before its turn is
        /// looked up twice.
        /// </summary>
        Queue<CashBillLineVM> linkQueue = new Queue<CashBillLineVM>();
        /// <summary>
        /// The line most recently handed to linkWorker, set in DoWork and used only when a lookup
        /// fails.
        /// </summary>
        CashBillLineVM linkingLine;

        public void LinkItem(CashBillLineVM line)
        {
            if (!linkWorker.IsBusy)
                linkWorker.RunWorkerAsync(line);
            else
                linkQueue.Enqueue(line);
        }

        public ICommand ViewCommand
        {
            get { return viewCommand ?? (viewCommand = new DelegateCommand<CashBillLine>(View)); }
        }

        DelegateCommand<CashBillLine> viewCommand;

        /// <summary>
        /// Opens the product editor for the line's product and does nothing for a line with no
        /// product.
        /// </summary>
        void View(CashBillLine item)
        {
            if (item.ProductId != null)
            {
                var productQuery = new UriQuery();
                productQuery.Add("id", item.ProductId.Value.ToString());
                NavigationService.RequestNavigateAction(typeof(ProductEditV), productQuery);
            }
        }

        public ICommand CreateCommand
        {
            get { return createCommand ?? (createCommand = new DelegateCommand<CashBillLine>(Create)); }
        }

        DelegateCommand<CashBillLine> createCommand;

        /// <summary>
        /// Opens a new-product editor prefilled with the line's item code, under the productid key,
        /// and its description.
        /// </summary>
        void Create(CashBillLine item)
        {
            var productQuery = new UriQuery();
            productQuery.Add("new", "new");
            productQuery.Add("productid", item.Item);
            productQuery.Add("description", item.Description);
            NavigationService.RequestNavigateAction(typeof(ProductEditV), productQuery);
        }

        public ICommand SelectCommand
        {
            get { return selectCommand ?? (selectCommand = new DelegateCommand(Select)); }
        }

        DelegateCommand selectCommand;

        /// <summary>
        /// Shows the product list in select mode in a combined pane. ShowList does the same with an
        /// empty query and also marks the list as shown.
        /// </summary>
        void Select()
        {
            NavigationService.ArrangeView(PaneView.Combine);
            NavigationService.RequestNavigateData(typeof(ProductListV), DisplayMode.Select, null);
        }

        public ICommand SearchCommand
        {
            get { return searchCommand ?? (searchCommand = new DelegateCommand<CashBillLineVM>(Search)); }
        }

        DelegateCommand<CashBillLineVM> searchCommand;

        void Search(CashBillLineVM item)
        {
            LinkItem(item);
        }

        public ICommand ShowListCommand
        {
            get { return showListCommand ?? (showListCommand = new DelegateCommand(ShowList)); }
        }

        DelegateCommand showListCommand;

        void ShowList()
        {
            var productListQuery = new UriQuery();
            NavigationService.ArrangeView(PaneView.Combine);
            NavigationService.RequestNavigateData(typeof(ProductListV), DisplayMode.Select, productListQuery);
            HideProductList = true;
        }

        /// <summary>
        /// Always the inverse of HideProductList, whose setter raises change notices for both.
        /// </summary>
        public bool ShowProductList { get { return !hideProductList; } }
        public ICommand HideListCommand
        {
            get { return hideListCommand ?? (hideListCommand = new DelegateCommand(HideList)); }
        }

        DelegateCommand hideListCommand;

        void HideList()
        {
            NavigationService.ArrangeView(PaneView.MaxUp);
            HideProductList = false;
        }
        bool hideProductList;
        public bool HideProductList
        {
            get { return hideProductList; }
            set
            {
                hideProductList = value;
                RaisePropertyChanged(() => ShowProductList);
                RaisePropertyChanged(() => HideProductList);
            }
        }

        /// <summary>
        /// Unlike Add, it keeps the line's own number and quantity and recomputes totals at once.
        /// It returns the new view model to the caller.
        /// </summary>
        internal CashBillLineVM AddLine(CashBillLine line)
        {
            Model.CashBillLines.Add(line);
            var vm = new CashBillLineVM(line);
            CashBillLines.Add(vm);
            vm.ItemChanged += lineVM_ItemChanged;
            vm.PriceChanged += lineVM_PriceChanged;
            UpdateTotal();
            return vm;
        }

        public SalesOrder CurrentSalesOrder { get; set; }
        /// <summary>
        /// Returns at once until Model is set. The summary gets all bill lines plus any previous
        /// total taken from CurrentSalesOrder.
        /// </summary>
        public void UpdateTotal()
        {
            if (Model == null)
                return;
            // Without a current sales order the previous total is 0. Otherwise it is the Total of
            // that order's last FinalAmount summary entry.
            var previousTotal = CurrentSalesOrder == null ? 0 : CurrentSalesOrder.Summary.LastOrDefault(x => x.FinalAmount).Total;
            Summary.UpdateSummary(Model.CashBillLines.ToList(), previousTotal);
            // 有小票明细，并且小票为新增，并且有项目
            if (Model.Id == 0)
            {
                // Only new bills, those with Id 0, have their receipts reset. With a final total
                // of 250 and methods Cash then Card, Cash becomes 250 and Card 0. Saved bills keep
                // their receipt amounts.
                CashBillReceipts.ForEach(x => x.UnitValue = 0);
                if (CashBillReceipts.Any() && Summary.Items != null)
                {

                    if (Summary.Items.Any(x => x.FinalAmount))
                    {
                        // A null final total counts as 0. ManualEntered is cleared because this
                        // amount was computed, not typed.
                        CashBillReceipts.First().UnitValue = Summary.Items.Last(x => x.FinalAmount).Total.GetValueOrDefault();
                        CashBillReceipts.First().ManualEntered = false;
                    }
                }
            }
        }
        [Dependency]
        public SerialSelectVM SerialSelect { get; set; }

        public ICommand EnterSerialCommand
        {
            get { return enterSerialCommand ?? (enterSerialCommand = new DelegateCommand<CashBillLineVM>(enterSerial)); }
        }

        [Dependency]
        public ICollectionService<StockDetailViewItem> Stocks { get; set; }

        /// <summary>
        /// Read from the ERP settings on every access, not cached.
        /// </summary>
        public bool MultiStore
        {
            get { return ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.MultipleLocation); }
        }

        DelegateCommand<CashBillLineVM> enterSerialCommand;

        /// <summary>
        /// Loads stock details with their Product and Serials for the line's product, limited to
        /// the bill's store when multiple locations are on and a store is set. It then opens the
        /// serial picker with each stock entry's Serial.
        /// </summary>
        void enterSerial(CashBillLineVM item)
        {
            List<StockDetailViewItem> stocks;
            if (MultiStore && Model.StoreId != null)
            {
                stocks = Stocks.GetCollection(String.Format("it.ProductId = {0} AND it.StoreId = {1}", item.Model.ProductId, Model.StoreId), "Product", "Serials").ToList();
            }
            else
            {
                stocks = Stocks.GetCollection(String.Format("it.ProductId = {0}", item.Model.ProductId), "Product", "Serials").ToList();
            }
            if (SerialSelect != null)
            {
                SerialSelect.ShowSerialSelect = true;
                SerialSelect.SetModelandSelection(item, stocks.Select(x => x.Serial).ToList());
            }
        }

        public ICommand ViewHistoryCommand
        {
            get { return viewHistoryCommand ?? (viewHistoryCommand = new DelegateCommand<CashBillLineVM>(viewHistory)); }
        }

        DelegateCommand<CashBillLineVM> viewHistoryCommand;

        /// <summary>
        /// Opens price history only when both the bill's customer and the line's product are known.
        /// </summary>
        void viewHistory(CashBillLineVM lineVM)
        {
            if (Model.CustomerId != null && lineVM.Model.ProductId != null)
            {
                var navigationQuery = new UriQuery();
                navigationQuery.Add("id", lineVM.Model.ProductId.ToString());
                navigationQuery.Add("customerId", Model.CustomerId.Value.ToString());
                NavigationService.RequestNavigateAction(typeof(PriceHistoryV), navigationQuery);
            }
        }

        DelegateCommand<CashBillPaymentVM> makePaymentCommand;
        public ICommand MakePaymentCommand
        {
            get { return makePaymentCommand ?? (makePaymentCommand = new DelegateCommand<CashBillPaymentVM>(makePayment, canMakePayment)); }
        }

        /// <summary>
        /// Sets the chosen receipt to the payable total minus the sum of every other receipt. With
        /// a total of 100 and Cash already at 30, choosing Card sets Card to 70. Nothing changes
        /// when the summary has no final amount.
        /// </summary>
        void makePayment(CashBillPaymentVM item)
        {
            if (Summary.Items != null)
            {
                if (Summary.Items.Any(x => x.FinalAmount))
                {
                    var payableTotal = Summary.Items.Last(x => x.FinalAmount).Total.GetValueOrDefault();
                    var earlierPaidItems = CashBillReceipts.Except(new List<CashBillPaymentVM> { item });
                    var earlierPaid = earlierPaidItems.Sum(x => x.UnitValue);
                    var currentPaid = payableTotal - earlierPaid;
                    item.UnitValue = currentPaid;
                }
            }
        }

        bool canMakePayment(CashBillPaymentVM item)
        {
            return true;
        }
    }
}
