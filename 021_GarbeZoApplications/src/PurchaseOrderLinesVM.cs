/*
 * Backs the line grid of a purchase order. It wraps each line of Model in a PurchaseOrderLineVM,
 * changes that collection and the order's own line list together, and sends the totals to the
 * shared SummaryVM after each change. When a line's item changes, LinkItem runs a background
 * lookup by id or by code against the purchase-item or product service, chosen by usePurchaseItem,
 * and the completion handler then fills or clears the line. A second worker serves short
 * type-ahead queries into ItemList. Commands add, remove, reorder and renumber lines and navigate
 * to edit, selection and price-history views.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class PurchaseOrderLinesVM : NotificationObject
    {
        /// <summary>
        /// 采购项目服务
        /// </summary>
        [Dependency]
        public IServiceBase<PurchaseItem> PurchaseItems { get; set; }

        /// <summary>
        /// 库存产品服务
        /// </summary>
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        /// <summary>
        /// 导航服务
        /// </summary>
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        /// <summary>
        /// Read once from the enterprise product configuration in the constructor.
        /// </summary>
        public bool EnableTaxCode { get; set; }
        /// <summary>
        /// Set only in the constructor from the purchasing configuration and exposed read-only
        /// through UnitValueFormat.
        /// </summary>
        private string unitValueFormat;
        public string UnitValueFormat
        {
            get
            {
                return unitValueFormat;
            }
        }

        /// <summary>
        /// Chooses between the purchase-item service (order codes) and the product service (item
        /// codes) in the lookups, the link handler and Create; the branch taken decides which
        /// entity fields are copied onto a line.
        /// </summary>
        private bool usePurchaseItem;

        private ProductSearchVM productSearch;
        [Dependency]
        public ProductSearchVM ProductSearch
        {
            get { return productSearch; }
            // Each injected search view model gets createOn as its create action, so creating from
            // the search prefills a new product from the line being edited.
            set { productSearch = value;
                if (productSearch != null)
                    productSearch.CreateActionOn = createOn;
            }
        }
        /// <summary>
        /// Read once from the enterprise product configuration in the constructor.
        /// </summary>
        public bool SerialInDescription { get; set; }

        /// <summary>
        /// 采购订单
        /// </summary>
        private PurchaseOrder model;

        /// <summary>
        /// 采购订单
        /// </summary>
        public PurchaseOrder Model
        {
            get { return model; }
            // The order must not be null, because its line list is read straight away to rebuild
            // the wrapper collection. Summary must already be set, which the constructor does,
            // because its currency is copied and the totals are recomputed here.
            set
            {
                model = value;
                PurchaseOrderLines = new System.Collections.ObjectModel.ObservableCollection<PurchaseOrderLineVM>(model.PurchaseOrderLines.Select(x=>new PurchaseOrderLineVM(x)));
                Summary.Currency = model.Currency;
                UpdateTotal();
            }
        }

        /// <summary>
        /// 是否支持入库
        /// </summary>
        public bool EnableGoodsReceive
        {
            get
            {
                // Read from the configuration on every get rather than cached, so the link handler
                // sees the current goods-receiving setting each time it sets serial tracking.
                return ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.GoodsReceiving.Enable);
            }
        }

        /// <summary>
        /// 单据统计
        /// </summary>
        public SummaryVM Summary { get; set; }

        /// <summary>
        /// 所有的产品统计
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PurchaseOrderLineVM> purchaseOrderLines;

        /// <summary>
        /// 所有的产品统计
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PurchaseOrderLineVM> PurchaseOrderLines
        {
            get { return purchaseOrderLines; }
            // Replacing the collection raises the change so bound views rebind; changes to its
            // items are reported by the ObservableCollection itself.
            set 
            {
                purchaseOrderLines = value;
                this.RaisePropertyChanged(() => PurchaseOrderLines);
            }
        }
        public PurchaseOrderLineVM SelectedLine { get; set; }
        public bool PriceHistory { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="eventService"></param>
        /// <param name="configurationManager"></param>
        /// <param name="summaryVM"></param>
        public PurchaseOrderLinesVM(IEventAggregator eventService, IConfigurationManager configurationManager, SummaryVM summaryVM)
        {

            // linkWorker resolves one line against the catalogue, and listWorker serves type-ahead
            // search; each is guarded by IsBusy before it starts, so at most one job of each kind
            // runs at a time.
            this.linkWorker = new BackgroundWorker();
            this.listWorker = new BackgroundWorker();

            this.linkWorker.DoWork += linkWorker_DoWork;
            this.linkWorker.RunWorkerCompleted += linkWorker_RunWorkerCompleted;

            this.listWorker.DoWork += listWorker_DoWork;
            this.listWorker.RunWorkerCompleted+=listWorker_RunWorkerCompleted;

            SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.RecordSerialInDescription);
            EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.EnableTaxCode);

            Summary = summaryVM;
            // Only when the summary exposes a tax table selection does a change of table recompute
            // the totals, and only then is the configured default table applied.
            if (this.Summary.TaxTableSelection != null)
            {
                //增加按默认表格处理
                this.Summary.TaxTableSelection.TaxTableChanged += TaxTableSelection_TaxTableChanged;
                var defaultTable = configurationManager.Set<TaxChargeDiscountConfiguration>().Get(x => x.DefaultTables.PurchaseOrderSummaryTable);
                if (!string.IsNullOrEmpty(defaultTable))
                {
                    // The default is matched by exact name; SingleOrDefault leaves the selection
                    // unchanged when no table matches and throws when two tables share that name.
                    var taxTable = this.Summary.TaxTableSelection.TaxTableList.SingleOrDefault(x => x.Name == defaultTable);
                    if (taxTable != null)
                        this.Summary.TaxTableSelection.SelectedTaxTable = taxTable;
                }
            }
            this.unitValueFormat = configurationManager.Set<ERPConfiguration>().Get<string>(x => x.Purchasing.UnitValueFormat);
            this.PriceHistory = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.EnablePriceHistory);
        }

        void TaxTableSelection_TaxTableChanged(TaxTable obj)
        {
            UpdateTotal();
        }

        /// <summary>
        /// Opens the product editor in new mode, prefilled from the line passed in by the product
        /// search.
        /// </summary>
        void createOn(object item)
        {
            var query = new UriQuery();
            query.Add("new", "new");
            var line = item as PurchaseOrderLineVM;
            if (!string.IsNullOrEmpty(line.Model.Item))
            {
                query.Add("item", line.Model.Item);
            }
            if (!string.IsNullOrEmpty(line.Model.Description))
            {
                // The description is split on CR and LF with empty entries removed, so "Bolt\r\nM6
                // steel\r\nzinc" gives the name "Bolt" and the description "M6 steel" and "zinc"
                // joined by a newline. This mirrors how the link handler builds a description as
                // name, newline, description.
                query.Add("name", line.Model.Description.Split(new char[] { '\r','\n'}, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                query.Add("description", string.Join(Environment.NewLine, line.Model.Description.Split(new char[] { '\r','\n'},StringSplitOptions.RemoveEmptyEntries).Skip(1)));
            }
            if (!string.IsNullOrEmpty(line.Model.Unit))
            {
                query.Add("unit", line.Model.Unit);
            }
            if (line.Model.UnitValue != null)
            {
                query.Add("unitValue", line.Model.UnitValue.ToString());
            }
            this.NavigationService.RequestNavigateAction(typeof(ProductEditV), query);
        }


        void listWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed search still sets a non-null list, an empty one, so the waiting state that
            // Query starts with a null ItemList always ends.
            this.ItemList = e.Error == null ? e.Result as IEnumerable : new List<object>();
        }



        void listWorker_DoWork(object sender, DoWorkEventArgs e)
        {
          
            // Both branches ask for at most five matches for the typed text, by order code or by
            // item code; only the result list is kept.
            if (usePurchaseItem)
            {
                var result = this.PurchaseItems.Query(new Grassland.Foundation.DTO.QueryModel()
                {
                    PageSize = 5,
                    Type = "OrderCode",
                    SearchText = e.Argument.ToString()
                });
                e.Result = result.List;
            }
            else
            {
                var result = this.Products.Query(new Grassland.Foundation.DTO.QueryModel()
                {
                    PageSize = 5,
                    Type = "ItemCode",
                    SearchText = e.Argument.ToString()
                });
                e.Result = result.List;
            }
        }

        void linkWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error the result tuple is absent, so the line saved in linkingLine by DoWork is
            // the only way to clear its busy flag. This covers the case where SingleOrDefault
            // found more than one match.
            if (e.Error != null)
            {
                this.linkingLine.IsBusy = false;
                return;
            }
            if (usePurchaseItem)
            {
                var result = e.Result as Tuple<PurchaseItem, PurchaseOrderLineVM>;
                var item = result.Item1;
                var line = result.Item2;
                line.IsBusy = false;
                if (item != null)
                {
                    line.Model.Description = item.Description;
                    line.Model.Item = item.OrderCode;
                    line.Model.PurchaseItemId = item.Id;
                    line.Model.ProductId = item.ProductId;
                    // A unit already typed on the line wins over the purchase item's unit; the
                    // product branch below does the opposite and prefers the product's typical
                    // unit.
                    line.Model.Unit = string.IsNullOrEmpty(line.Model.Unit) ? item.Unit : line.Model.Unit;
                    line.Model.UnitValue = item.UnitPrice;
                    line.Model.Product = item.Product;
                }
                else
                {
                    // No purchase item matched the code, so every linked value is cleared and the
                    // typed code is kept. The line then counts as unlinked for View and the
                    // totals.
                    line.Model.Description = string.Empty;
                    line.Model.Quantity = null;
                    line.Model.UnitValue = null;
                    line.Model.PurchaseItemId = null;
                    line.Model.ProductId = null;
                    line.Model.Product = null;
                }
            }
            else
            {
                var result = e.Result as Tuple<Product, PurchaseOrderLineVM>;
                var item = result.Item1;
                var line = result.Item2;
                line.IsBusy = false;
                // SystemSet is false while this handler writes the product fields and is set back
                // to true once it has written them, whether or not a product was found.
                line.SystemSet = false;
                if (item != null)
                {
                    // Stored as name, newline, description; createOn splits a description the same
                    // way to recover the name.
                    line.Model.Description = item.Name + Environment.NewLine + item.Description;
                    line.Model.Item = item.ItemCode;
                    line.Model.ProductId = item.Id;
                    line.Model.Unit = string.IsNullOrEmpty(item.TypicalUnit) ? line.Model.Unit : item.TypicalUnit;
                    line.Model.TaxChargeCode = item.TaxCode;
                    // Serial numbers are asked for on the order only for serial-tracked products,
                    // and only when goods receiving is disabled or the order is a direct purchase.
                    // With goods receiving on and DirectPurchase false, a serial-tracked product
                    // gets SerialTracking false.
                    line.SerialTracking = item.Type.HasFlag(ProductType.SerialTracking) && (!EnableGoodsReceive || this.DirectPurchase);
                    line.Model.UnitValue = item.UnitPrice;
                    // With basic costing on in the CRM inventory configuration, the unit cost
                    // replaces the unit price just assigned.
                    if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Inventory.BasicCosting))
                    {
                        line.Model.UnitValue = item.UnitCost;
                    }
                    line.RefreshSerialRequirement();
                }
                else
                {
                    line.Model.Description = string.Empty;
                    line.Model.Quantity = null;
                    line.Model.UnitValue = null;
                    line.Model.PurchaseItemId = null;
                    line.Model.ProductId = null;
                    line.Model.TaxChargeCode = null;
                    line.SerialTracking = false;
                }
                line.SystemSet = true;
            }
            // Runs after either branch, including the not-found branch, so cleared values drop out
            // of the totals.
            UpdateTotal();
        }

        public bool DirectPurchase
        {
            get;
            set;
        }

        /// <summary>
        /// Runs off the UI thread. It only reads the line and queries the services, and all writes
        /// to the line's model are left to the completion handler.
        /// </summary>
        void linkWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            PurchaseOrderLineVM line = e.Argument as PurchaseOrderLineVM;
            this.linkingLine = line;
            line.IsBusy = true;
            // Single quotes are doubled so that a code such as O'Neil stays inside the quoted
            // literal of the filter string built below; a null code becomes an empty string.
            var itemCode = (line.Model.Item ?? string.Empty).Replace("'", "''");
            if (usePurchaseItem)
            {
                PurchaseItem item;
                // A line that carries an id but no typed code, such as one added from a stock
                // request without a code, is resolved by id. Otherwise the typed code is looked
                // up, and more than one match makes SingleOrDefault throw.
                if (line.Model.PurchaseItemId != null && string.IsNullOrEmpty(line.Model.Item))
                {
                    item = this.PurchaseItems.GetItem(line.Model.PurchaseItemId.Value.ToString());
                }
                else
                {
                    item = this.PurchaseItems.GetCollection(string.Format("it.OrderCode = '{0}'", itemCode)).SingleOrDefault();
                }
                e.Result = new Tuple<PurchaseItem, PurchaseOrderLineVM>(item, line);
            }
            else
            {
                Product product;
                if (line.Model.ProductId != null && string.IsNullOrEmpty(line.Model.Item))
                {
                    product = this.Products.GetItemById(line.Model.ProductId.Value);
                }
                else
                {
                    product = this.Products.GetCollection(string.Format("it.ItemCode = '{0}'", itemCode)).SingleOrDefault();
                }
                e.Result = new Tuple<Product, PurchaseOrderLineVM>(product, line);
            }
        }

        public void UpdateTotal()
        {
            // Nothing to total before an order is assigned. The summary gets a snapshot list of
            // the order's lines rather than the wrapper view models.
            if (Model == null)
                return;
            Summary.UpdateSummary(Model.PurchaseOrderLines.ToList());
        }

        #region 增加行
        private DelegateCommand addCommand;

        public ICommand AddCommand
        {
            get
            {
                return addCommand ?? (addCommand = new DelegateCommand(Add, CanAdd));
            }
        }

        /// <summary>
        /// The new number is one more than the count of numbered lines, so lines numbered 1 to 3
        /// plus one unnumbered line give the new line No 4. The line goes into both the order and
        /// the wrapper collection, and its item changes start a lookup.
        /// </summary>
        public void Add()
        {
            var newLine = new PurchaseOrderLine()
            {
                No = Model.PurchaseOrderLines.Count(x => x.No != null) + 1,
            };
            Model.PurchaseOrderLines.Add(newLine);
            var lineVM = new PurchaseOrderLineVM(newLine);
            PurchaseOrderLines.Add(lineVM);
            lineVM.ItemChanged += lineVM_ItemChanged;
        }
        bool CanAdd()
        {
            return true;
        }
        #endregion

        #region 移除行
        private DelegateCommand<PurchaseOrderLineVM> removeCommand;

        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand ?? (removeCommand = new DelegateCommand<PurchaseOrderLineVM>(Remove, CanRemove));
            }
        }

        /// <summary>
        /// Lines are removed from both collections and unsubscribed. The remaining numbered lines
        /// are then renumbered 1..n in their Order sequence, so removing No 2 of 1, 2, 3 leaves 1
        /// and 2. Unnumbered lines stay unnumbered.
        /// </summary>
        private void Remove(PurchaseOrderLineVM item)
        {
            this.PurchaseOrderLines.Remove(item);
            this.Model.PurchaseOrderLines.Remove(item.Model);
            item.ItemChanged -= lineVM_ItemChanged;
            var numberedLines = Model.PurchaseOrderLines.Where(x => x.No != null).OrderBy(x => x.Order).ToList();
            numberedLines.ForEach(x => x.No = numberedLines.IndexOf(x) + 1);
            UpdateTotal();
        }
        bool CanRemove(PurchaseOrderLineVM item)
        {
            // Removal is blocked while a link lookup is running, so a line cannot be taken out of
            // the order while its lookup is still in flight.
            return item != null && !this.linkWorker.IsBusy;
        }

        #endregion
        /// <summary>
        /// 变更事件
        /// </summary>
        /// <param name="line"></param>
        void lineVM_ItemChanged(PurchaseOrderLineVM line)
        {
            this.LinkItem(line);
        }

        internal void Query(string text)
        {
            // Clearing the list first lets the view show WaitingMessage. A query sent while a
            // search is still running is dropped rather than queued, and the list then stays null
            // until the running search completes.
            this.ItemList = null;
            if (!this.listWorker.IsBusy)
                this.listWorker.RunWorkerAsync(text);
        }
        IEnumerable itemList;
        public IEnumerable ItemList
        {
            get { return itemList; }
            set { itemList = value;
                this.RaisePropertyChanged(() => ItemList);
            }
        }

        /// <summary>
        /// A new single-entry list is built on every get.
        /// </summary>
        public IEnumerable WaitingMessage
        {
            get {
                return new List<string>() { "Please wait" };
            }
        }
        BackgroundWorker linkWorker;
        BackgroundWorker listWorker;
        PurchaseOrderLineVM linkingLine;

        /// <summary>
        /// Requests made while a lookup is already running are dropped, not queued, so that line
        /// stays unlinked until ItemChanged or the search command fires again for it.
        /// </summary>
        public void LinkItem(PurchaseOrderLineVM line)
        {
            if (!this.linkWorker.IsBusy)
                this.linkWorker.RunWorkerAsync(line);
        }


        #region 查看项目
        private DelegateCommand<PurchaseOrderLine> viewCommand;

        public ICommand ViewCommand
        {
            get
            {
                return viewCommand ?? (viewCommand = new DelegateCommand<PurchaseOrderLine>(View));
            }
        }
        /// <summary>
        /// 查看项目，转到详情视图
        /// </summary>
        /// <param name="item"></param>
        private void View(PurchaseOrderLine item)
        {
            // A purchase item id takes precedence over a product id; a line with neither opens
            // nothing.
            var query = new UriQuery();
            if (item.PurchaseItemId != null)
            {
                query.Add("id", item.PurchaseItemId.Value.ToString());
                NavigationService.RequestNavigateAction(typeof(PurchaseItemEditV), query);
            }
            else if (item.ProductId != null)
            {
                query.Add("id", item.ProductId.Value.ToString());
                this.NavigationService.RequestNavigateAction(typeof(ProductEditV), query);
            }
        }
        #endregion

        #region  创建项目
        private DelegateCommand<PurchaseOrderLine> createCommand;

        public ICommand CreateCommand
        {
            get
            {
                return createCommand ?? (createCommand = new DelegateCommand<PurchaseOrderLine>(Create));
            }
        }
        /// <summary>
        /// 创建项目
        /// </summary>
        /// <param name="item"></param>
        private void Create(PurchaseOrderLine item)
        {
            var query = new UriQuery();
            query.Add("new", "new");
            // Opens the matching editor in new mode. The purchase-item editor gets the line's code
            // and description, and the product editor gets only the line's Item text under the
            // productid key.
            if (usePurchaseItem)
            {
                query.Add("ordercode", item.Item);
                query.Add("description", item.Description);
                this.NavigationService.RequestNavigateAction(typeof(PurchaseItemEditV), query);
            }
            else
            {
                query.Add("productid", item.Item);
                this.NavigationService.RequestNavigateAction(typeof(ProductEditV), query);
            }
        }

        #endregion

        #region 入库项目选择
        private DelegateCommand selectCommand;

        public ICommand SelectCommand
        {
            get
            {
                return selectCommand ?? (selectCommand = new DelegateCommand(Select));
            }
        }

        /// <summary>
        /// Puts the panes into the combined layout and opens the product list in select mode.
        /// </summary>
        void Select()
        {
            NavigationService.ArrangeView(PaneView.Combine);
            NavigationService.RequestNavigateData(typeof(ProductListV), DisplayMode.Select);
        }
        #endregion


        #region 搜索入库项目
        private DelegateCommand<PurchaseOrderLineVM> searchCommand;

        public ICommand SearchCommand
        {
            get
            {
                return searchCommand ?? (searchCommand = new DelegateCommand<PurchaseOrderLineVM>(Search));
            }
        }

        void Search(PurchaseOrderLineVM item)
        {
            this.LinkItem(item);
        }
        #endregion

        #region 库存项目列表
        DelegateCommand showListCommand;

        public ICommand ShowListCommand
        {
            get
            {
                return showListCommand ?? (showListCommand = new DelegateCommand(ShowList));
            }
        }

        /// <summary>
        /// Like Select, but it also passes release=no and sets HideProductList, so bindings to
        /// ShowProductList switch; HideList restores the maximised layout and clears the flag.
        /// </summary>
        void ShowList()
        {
            var query = new UriQuery();
            query.Add("release", "no");
            NavigationService.ArrangeView(PaneView.Combine);
            NavigationService.RequestNavigateData(typeof(ProductListV), DisplayMode.Select, query);
            HideProductList = true;
        }

        public bool ShowProductList
        {
            get
            {
                return !this.hideProductList;
            }
        }

        DelegateCommand hideListCommand;

        public ICommand HideListCommand
        {
            get
            {
                return hideListCommand ?? (hideListCommand = new DelegateCommand(HideList));
            }
        }

        void HideList()
        {
            NavigationService.ArrangeView(PaneView.MaxUp);
            HideProductList = false;
        }
        bool hideProductList;
        public bool HideProductList
        {
            get
            {
                return this.hideProductList;
            }
            // ShowProductList is derived from the same field, so both notifications are raised on
            // every set.
            set
            {
                this.hideProductList = value;
                this.RaisePropertyChanged(() => ShowProductList);
                this.RaisePropertyChanged(() => HideProductList);
            }
        }
        #endregion

        /// <summary>
        /// Appends an existing order line as given, with its number left unchanged, and wraps and
        /// subscribes it like Add. Unlike Add, it also recomputes the totals at once.
        /// </summary>
        internal PurchaseOrderLineVM AddLine(PurchaseOrderLine line)
        {
            Model.PurchaseOrderLines.Add(line);
            var lineVM = new PurchaseOrderLineVM(line);
            PurchaseOrderLines.Add(lineVM);
            lineVM.ItemChanged += lineVM_ItemChanged;
            UpdateTotal();
            return lineVM;
        }

        internal PurchaseOrderLineVM AddLine(StockOnRequest stockOnRequest)
        {
            var newLine = new PurchaseOrderLine()
            {
                No = Model.PurchaseOrderLines.Count(x => x.No != null) + 1,
                Item = stockOnRequest.ItemCode,
                Description = stockOnRequest.Name,
                ProductId = stockOnRequest.StockUnit.ProductId == 0 ? null : (System.Nullable<int>)stockOnRequest.StockUnit.ProductId,
                Quantity = stockOnRequest.StockUnit.Quantity,
                UnitValue = stockOnRequest.StockUnit.UnitValue,
                Unit = stockOnRequest.StockUnit.Unit,
                PurchaseRequisitionLine_Id = (int?)stockOnRequest.PurchaseRequisitionLine?.Id
            };
            Model.PurchaseOrderLines.Add(newLine);
            var lineVM = new PurchaseOrderLineVM(newLine);
            PurchaseOrderLines.Add(lineVM);
            lineVM.ItemChanged += lineVM_ItemChanged;
            UpdateTotal();
            return lineVM;
        }


        #region 上移

        private DelegateCommand<PurchaseOrderLineVM> upCommand;

        public ICommand UpCommand
        {
            get
            {
                return upCommand ?? (upCommand = new DelegateCommand<PurchaseOrderLineVM>(up, canUp));
            }
        }

        /// <summary>
        /// After the move, every wrapper's model is renumbered to its new position plus one,
        /// including lines whose number was null before. For example, moving the third of three
        /// lines up makes it No 2.
        /// </summary>
        private void up(PurchaseOrderLineVM item)
        {
            var i = this.PurchaseOrderLines.IndexOf(item);
            this.PurchaseOrderLines.Move(i, i - 1);
            this.PurchaseOrderLines.ToList().ForEach(x => x.Model.No = this.PurchaseOrderLines.IndexOf(x) + 1);
        }

        private bool canUp(PurchaseOrderLineVM item)
        {
            // Disabled for null and for the first line.
            return item != null && this.PurchaseOrderLines.IndexOf(item) != 0;
        }
        #endregion

        #region 下移

        private DelegateCommand<PurchaseOrderLineVM> downCommand;

        public ICommand DownCommand
        {
            get
            {
                return downCommand ?? (downCommand = new DelegateCommand<PurchaseOrderLineVM>(down, canDown));
            }
        }

        /// <summary>
        /// Renumbers exactly as up does after the move.
        /// </summary>
        private void down(PurchaseOrderLineVM item)
        {
            var i = this.PurchaseOrderLines.IndexOf(item);
            this.PurchaseOrderLines.Move(i, i + 1);
            this.PurchaseOrderLines.ToList().ForEach(x => x.Model.No = this.PurchaseOrderLines.IndexOf(x) + 1);
        }

        private bool canDown(PurchaseOrderLineVM item)
        {
            // Disabled for null and for the last line.
            return item != null && !(this.PurchaseOrderLines.IndexOf(item) == this.PurchaseOrderLines.Count - 1);
        }
        #endregion

        [Dependency]
        public SerialEnterVM SerialEnter { get; set; }

        #region 产品串号输入

        private DelegateCommand<PurchaseOrderLineVM> enterSerialCommand;

        public ICommand EnterSerialCommand
        {
            get
            {
                return enterSerialCommand ?? (enterSerialCommand = new DelegateCommand<PurchaseOrderLineVM>(enterSerial));
            }
        }
        
        /// <summary>
        /// 输入串号
        /// </summary>
        /// <param name="item"></param>
        private void enterSerial(PurchaseOrderLineVM item)
        {
            if (SerialEnter != null)
            {
                SerialEnter.ShowSerialEnter = true;
                SerialEnter.SetModel(item);
            }
        }

        [AutoCommand]
        void selectStockOnRequests()
        {
            // Opens the stock-on-request list in select mode.
            NavigationService.RequestList(typeof(StockOnRequestListV), DisplayMode.Select);
        }
        [AutoCommand]
        public void ViewPriceHistory(PurchaseOrderLineVM line)
        {
            var query = new UriQuery();
            // Opens the purchase-history list filtered by this line's product id, with the filter
            // label built as item code, " - " and name. The filter list goes into the query as a
            // JSON string, and nothing opens when the product is not found.
            var product = this.Products.GetItemById(line.ProductId);
            if (product != null)
            {
                var filters = new List<TopBarFilter>() {
                  new TopBarFilter() {  Name = "Purchase History", Filter = string.Format("{0} - {1}",product.ItemCode, product.Name), Model = new QueryModelDetail() {
                        ParameterName = "ProductId",
                        ParameterType = "Int32",
                        QueryText = line.ProductId.ToString()
                    }}
                };
                query.Add("filters", Newtonsoft.Json.JsonConvert.SerializeObject(filters));
                NavigationService.RequestList(typeof(PurchasedHistoryListV), DisplayMode.View, query);
            }
        }
        private bool canViewPriceHistory(PurchaseOrderLineVM line)
        {
            // Returns false for no line or for a product id of 0, the value a line without a
            // product carries.
            if (line == null)
                return false;
            return line.ProductId != 0;
        }
        #endregion
    }
}
