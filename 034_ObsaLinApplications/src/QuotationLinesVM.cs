/*
 * Keeps a quotation's editable lines in step with its Quotation model: every line added or removed
 * goes into both the model's QuotationLines and the observable collection of QuotationLineVM
 * wrappers, and each wrapper gets ItemChanged and PriceChanged handlers. When a line's item
 * changes or a search is requested, LinkItem runs a product lookup on one background worker and
 * queues further lines while it is busy. The completion handler fills in the line, adds any
 * package members and recomputes the Summary. A second worker serves item-code lookups for
 * ItemList, price edits may raise a below-cost alert, and commands open product views and switch
 * the pane layout.
 */
namespace ObsaLin.Applications
{
    using ObsaLin.Applications;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using ObsaLin.Common;

    using Grassland.Applications;
    using Grassland.Enterprise.Applications;
    using Grassland.Enterprise.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;

    using Grassland.Dynamics.Controls;
    using Grassland.Foundation.DTO;
    using Grassland.Infrastructure;
    using Grassland.Infrastructure.Interaction;
    using Grassland.Infrastructure.Navigation;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.ViewModel;

    using Microsoft.Practices.Unity;

    public class QuotationLinesVM : NotificationObject
    {
        private Quotation model;
        private ObservableCollection<QuotationLineVM> quotationLines;
        /// <summary>
        /// Runs one product lookup at a time; lines requested meanwhile wait in linkQueue and are
        /// started one per completion.
        /// </summary>
        private BackgroundWorker linkWorker = new BackgroundWorker();
        /// <summary>
        /// Serves Query; a request made while it is already running is dropped, not queued.
        /// </summary>
        private BackgroundWorker listWorker = new BackgroundWorker();
        /// <summary>
        /// Read once in the constructor from the CRM pricing configuration; when false,
        /// lineVM_PriceChanged does nothing.
        /// </summary>
        private bool warningAgainstStandardCost;
        private DelegateCommand addCommand;
        private DelegateCommand addExtraCommand;
        private DelegateCommand<QuotationLineVM> removeCommand;
        private IEnumerable itemList;
        private Queue<QuotationLineVM> linkQueue = new Queue<QuotationLineVM>();
        /// <summary>
        /// Set by linkWorker_DoWork so the completion handler can still clear that line's busy flag
        /// when the lookup threw and e.Result cannot be read.
        /// </summary>
        private QuotationLineVM linkingLine;
        private DelegateCommand<QuotationLine> viewCommand;
        private DelegateCommand<QuotationLine> createCommand;
        private DelegateCommand selectCommand;
        private DelegateCommand<QuotationLineVM> searchCommand;
        private DelegateCommand showListCommand;
        private DelegateCommand hideListCommand;

        /// <summary>
        /// Unity fills these [Dependency] properties after construction, so the constructor cannot
        /// use them.
        /// </summary>
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public IServiceBase<PriceProtectionItem> PriceProtectionItems { get; set; }

        public Quotation Model
        {
            get
            {
                return this.model;
            }
            set
            {
                this.model = value;
                // The lines are rebuilt in Order, with the ItemChanged and PriceChanged handlers,
                // which are taken off the lines they replace.
                this.QuotationLines?.ToList().ForEach(x => { x.ItemChanged -= lineVM_ItemChanged; x.PriceChanged -= lineVM_PriceChanged; });
                this.QuotationLines = new ObservableCollection<QuotationLineVM>(model.QuotationLines.Select(x => new QuotationLineVM(x)).OrderBy(x => x.Model.Order));
                this.QuotationLines.ToList().ForEach(x => { x.ItemChanged += lineVM_ItemChanged; x.PriceChanged += lineVM_PriceChanged; });
                // Summary is assigned in the constructor, so it is present by the time Model is
                // set.
                this.Summary.Currency = model.Currency;
            }
        }

        public SummaryVM Summary { get; set; }

        public ObservableCollection<QuotationLineVM> QuotationLines
        {
            get
            {
                return this.quotationLines;
            }
            set
            {
                this.quotationLines = value;
                this.RaisePropertyChanged(() => this.QuotationLines);
            }
        }

        public QuotationLineVM SelectedLine { get; set; }

        /// <summary>
        /// Backing field for HideProductList; ShowProductList reports its negation.
        /// </summary>
        private bool hideProductList;
        public bool EnableTaxCode { get; set; }
        /// <summary>
        /// Wires each worker's handlers once and reads two configuration flags; EnableTaxCode is
        /// only exposed for binding here.
        /// </summary>
        public QuotationLinesVM(IEventAggregator eventService, SummaryVM summaryVM, IConfigurationManager configurationManager)
        {
            this.linkWorker.DoWork += linkWorker_DoWork;
            this.linkWorker.RunWorkerCompleted += linkWorker_RunWorkerCompleted;
            this.listWorker.DoWork += this.listWorker_DoWork;
            this.listWorker.RunWorkerCompleted += this.listWorker_RunWorkerCompleted;

            this.Summary = summaryVM;
            this.EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode);
            this.warningAgainstStandardCost = configurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.WarningAgainstStandardCost);
        }

        private void listWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed search yields an empty list rather than null; null is what Query sets while
            // a search is pending.
            this.ItemList = e.Error == null ? e.Result as IEnumerable : new List<object>();
        }

        private void listWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread, searching by item code with the text given to Query and
            // returning at most 5 products.
            var result = this.Products.Query(new QueryModel() { PageSize = 5, Type = "ItemCode", SearchText = e.Argument.ToString() });
            e.Result = result.List;
        }

        private void linkWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On a failed lookup the line keeps its current values and only its busy flag is
            // cleared; the next queued line still starts, so one error does not stall the queue.
            if (e.Error != null)
            {
                this.linkingLine.IsBusy = false;
                if (this.linkQueue.Any())
                {
                    this.linkWorker.RunWorkerAsync(this.linkQueue.Dequeue());
                }
                return;
            }
            var rawResult = e.Result as Tuple<Product, QuotationLineVM>;
            var product = rawResult.Item1;
            var line = rawResult.Item2;
            line.IsBusy = false;
            if (product != null)
            {
                // A found product overwrites description (name, a newline, then description), item
                // code, price, id and tax code; the unit keeps any value already on the line and
                // falls back to TypicalUnit only when empty.
                line.Model.Description = product.Name + Environment.NewLine + product.Description;
                line.Model.Item = product.ItemCode;
                line.Model.UnitValue = product.UnitPrice;
                line.Model.ProductId = product.Id;
                line.Model.Unit = string.IsNullOrEmpty(line.Model.Unit) ? product.TypicalUnit : line.Model.Unit;
                line.Model.TaxChargeCode = product.TaxCode;
            }
            else
            {
                // With no matching product, description, quantity, price, id and tax code are
                // cleared, while Item keeps the code that was entered.
                line.Model.Description = string.Empty;
                line.Model.Quantity = null;
                line.Model.UnitValue = null;
                line.Model.ProductId = null;
                line.Model.TaxChargeCode = null;
            }
            // A package sets this line's quantity to 1 and appends one line per member; for
            // example, members with quantities 2 and 3 add two lines with Quantity 2 and 3.
            if (product != null && product.IsPackage)
            {
                line.Model.Quantity = 1;
                product.PackageItems.ForEach(x => this.addPackageItem(x.Item1, (int)x.Item2));
            }
            // Totals are recomputed after each lookup, and only then is the next queued line
            // started.
            this.UpdateTotal();
            if (this.linkQueue.Any())
            {
                this.linkWorker.RunWorkerAsync(this.linkQueue.Dequeue());
            }
        }

        /// <summary>
        /// Fetches the member product synchronously and adds an unnumbered line, so it counts under
        /// SumAll but not SumNumberedLine; the totals are refreshed by the caller afterwards.
        /// </summary>
        private void addPackageItem(int productId, int quantity)
        {
            var product = this.Products.GetItem(productId.ToString());
            var qLine = new QuotationLine()
            {
                ProductId = productId,
                Quantity = quantity,
                Item = product.ItemCode,
                Description = product.Description,
                Unit = product.TypicalUnit
            };
            this.Model.QuotationLines.Add(qLine);
            QuotationLineVM lineVM = new QuotationLineVM(qLine);
            this.QuotationLines.Add(lineVM);
            lineVM.ItemChanged += lineVM_ItemChanged;
            lineVM.PriceChanged += lineVM_PriceChanged;
        }

        /// <summary>
        /// Only for lines linked to a product: the cost record is fetched with an id and cost
        /// query, and an alert is raised when the unit value is below it. A null unit value never
        /// alerts, because a lifted comparison with null is false.
        /// </summary>
        private void lineVM_PriceChanged(QuotationLineVM lineVM)
        {
            if (this.warningAgainstStandardCost)
            {
                if (lineVM.Model.ProductId != null)
                {
                    UriQuery query = new UriQuery();
                    query.Add("id", lineVM.Model.ProductId.ToString());
                    query.Add("cost", "cost");
                    PriceProtectionItem item = this.PriceProtectionItems.GetItem(query.ToString());
                    if (lineVM.Model.UnitValue < item.UnitValue && lineVM.Model.UnitValue != null)
                    {
                        this.InteractionService.Raise(new Alert() { Title = "Price Alert", Content = lineVM.Model.Item + "'s Price entered is lowered than Cost!" });
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. A line is looked up by product id only when it has an id but
        /// no item code; otherwise it is looked up by item code.
        /// </summary>
        private void linkWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var line = e.Argument as QuotationLineVM;
            this.linkingLine = line;
            line.IsBusy = true;
            Product product;
            if (line.Model.ProductId != null && string.IsNullOrEmpty(line.Model.Item))
            {
                product = this.Products.GetItem(line.Model.ProductId.Value.ToString());
            }
            else
            {
                // Single quotes are doubled so a code like A'B stays inside the literal;
                // SingleOrDefault gives null for no match and throws for several matches, which
                // then arrives as e.Error.
                product = this.Products.GetCollection(string.Format("it.ItemCode = '{0}'", (line.Model.Item ?? string.Empty).Replace("'", "''")), null).SingleOrDefault();
            }
            // The line travels with the product so the completion handler knows which line to
            // fill.
            e.Result = new Tuple<Product, QuotationLineVM>(product, line);
        }

        public ICommand AddCommand
        {
            get
            {
                return this.addCommand ?? (this.addCommand = new DelegateCommand(this.Add, this.CanAdd));
            }
        }

        public void Add()
        {
            // The new line's number is one more than the count of numbered lines: with lines
            // numbered 1 and 2 plus one extra line, the new line gets 3.
            var line = new QuotationLine()
            {
                No = Model.QuotationLines.Count(x => x.No != null) + 1
            };
            this.Model.QuotationLines.Add(line);
            QuotationLineVM lineVM = new QuotationLineVM(line);
            this.QuotationLines.Add(lineVM);
            lineVM.ItemChanged += lineVM_ItemChanged;
            lineVM.PriceChanged += lineVM_PriceChanged;
        }

        private bool CanAdd()
        {
            return true;
        }

        public ICommand AddExtraCommand
        {
            get
            {
                return this.addExtraCommand ?? (this.addExtraCommand = new DelegateCommand(this.AddExtra, this.CanAddExtra));
            }
        }

        /// <summary>
        /// Adds a line with no No, so it is skipped when renumbering and left out of
        /// SumNumberedLine totals.
        /// </summary>
        private void AddExtra()
        {
            var line = new QuotationLine();
            this.Model.QuotationLines.Add(line);
            QuotationLineVM lineVM = new QuotationLineVM(line);
            this.QuotationLines.Add(lineVM);
            lineVM.ItemChanged += lineVM_ItemChanged;
            lineVM.PriceChanged += lineVM_PriceChanged;
        }

        private bool CanAddExtra()
        {
            return true;
        }

        public ICommand RemoveCommand
        {
            get
            {
                return this.removeCommand ?? (this.removeCommand = new DelegateCommand<QuotationLineVM>(this.Remove, this.CanRemove));
            }
        }

        /// <summary>
        /// Detaches the line from both collections, records the removal on the entity handler under
        /// "QuotationLines", and unhooks its handlers.
        /// </summary>
        private void Remove(QuotationLineVM item)
        {
            this.QuotationLines.Remove(item);
            this.Model.QuotationLines.Remove(item.Model);
            this.Model.EntityHandler.RecordRemovalFromCollectionProperties("QuotationLines", item.Model);
            item.ItemChanged -= this.lineVM_ItemChanged;
            item.PriceChanged -= this.lineVM_PriceChanged;
            var numberedLines = this.Model.QuotationLines.Where(x => x.No != null).OrderBy(x => x.Order).ToList();
            numberedLines.ForEach(x => x.No = (numberedLines.IndexOf(x) + 1));
            this.UpdateTotal();
        }

        private bool CanRemove(QuotationLineVM item)
        {
            // Removal is disabled while a lookup runs and needs a line to act on.
            return item != null && !this.linkWorker.IsBusy;
        }

        private void lineVM_ItemChanged(QuotationLineVM line)
        {
            this.LinkItem(line);
        }

        /// <summary>
        /// Clears ItemList first; if a search is already running, this text is ignored and the list
        /// later receives the results for the earlier text.
        /// </summary>
        public void Query(string text)
        {
            ItemList = null;
            if (!this.listWorker.IsBusy)
            {
                this.listWorker.RunWorkerAsync(text);
            }
        }

        public IEnumerable ItemList
        {
            get
            {
                return this.itemList;
            }
            set
            {
                this.itemList = value;
                this.RaisePropertyChanged(() => this.ItemList);
            }
        }

        /// <summary>
        /// Returns a new single-entry list on each read.
        /// </summary>
        public IEnumerable WaitingMessage
        {
            get
            {
                return new List<string>() { "Please wait" };
            }
        }

        /// <summary>
        /// Starts at once when idle, otherwise queues the line; the queue allows duplicates, so a
        /// line queued twice is looked up twice.
        /// </summary>
        public void LinkItem(QuotationLineVM line)
        {
            if (!this.linkWorker.IsBusy)
            {
                this.linkWorker.RunWorkerAsync(line);
            }
            else
            {
                this.linkQueue.Enqueue(line);
            }
        }

        public ICommand ViewCommand
        {
            get { return this.viewCommand ?? (this.viewCommand = new DelegateCommand<QuotationLine>(this.View)); }
        }

        /// <summary>
        /// Opens the product editor for the line's product; lines without a product id do nothing.
        /// </summary>
        private void View(QuotationLine item)
        {
            if (item.ProductId != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.ProductId.Value.ToString());
                this.NavigationService.RequestNavigateAction(typeof(ProductEditV), query);
            }
        }

        public ICommand CreateCommand
        {
            get { return this.createCommand ?? (this.createCommand = new DelegateCommand<QuotationLine>(this.Create)); }
        }

        /// <summary>
        /// Opens the product editor in new mode, prefilled with the line's item code (passed as
        /// "productid") and its description.
        /// </summary>
        private void Create(QuotationLine item)
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            query.Add("productid", item.Item);
            query.Add("description", item.Description);
            this.NavigationService.RequestNavigateAction(typeof(ProductEditV), query);
        }

        public ICommand SelectCommand
        {
            get { return this.selectCommand ?? (this.selectCommand = new DelegateCommand(this.Select)); }
        }

        /// <summary>
        /// Switches to the combined pane and opens the product list without a query.
        /// </summary>
        private void Select()
        {
            this.NavigationService.ArrangeView(PaneView.Combine);
            this.NavigationService.RequestNavigateData(typeof(ProductListV), DisplayMode.View, null);
        }

        public ICommand SearchCommand
        {
            get { return this.searchCommand ?? (this.searchCommand = new DelegateCommand<QuotationLineVM>(this.Search)); }
        }

        private void Search(QuotationLineVM item)
        {
            this.LinkItem(item);
        }

        public ICommand ShowListCommand
        {
            get { return this.showListCommand ?? (this.showListCommand = new DelegateCommand(this.ShowList)); }
        }

        /// <summary>
        /// Opens the product list with release=no and sets HideProductList, so ShowProductList
        /// turns false; HideList reverses both the layout and the flag.
        /// </summary>
        private void ShowList()
        {
            UriQuery query = new UriQuery();
            query.Add("release", "no");
            this.NavigationService.ArrangeView(PaneView.Combine);
            this.NavigationService.RequestNavigateData(typeof(ProductListV), DisplayMode.View, query);

            this.HideProductList = true;
        }

        public bool ShowProductList
        {
            get { return !this.hideProductList; }
        }

        public ICommand HideListCommand
        {
            get { return this.hideListCommand ?? (this.hideListCommand = new DelegateCommand(this.HideList)); }
        }

        private void HideList()
        {
            this.NavigationService.ArrangeView(PaneView.MaxUp);
            this.HideProductList = false;
        }

        /// <summary>
        /// Raises both notifications because ShowProductList has no setter and is derived from this
        /// flag.
        /// </summary>
        public bool HideProductList
        {
            get { return this.hideProductList; }
            set
            {
                this.hideProductList = value;
                this.RaisePropertyChanged(() => this.ShowProductList);
                this.RaisePropertyChanged(() => this.HideProductList);
            }
        }

        /// <summary>
        /// Adds the line exactly as given, without assigning a No, and refreshes totals at once;
        /// the new wrapper is returned to the caller.
        /// </summary>
        internal QuotationLineVM AddLine(QuotationLine line)
        {
            this.Model.QuotationLines.Add(line);
            QuotationLineVM lineVM = new QuotationLineVM(line);
            this.QuotationLines.Add(lineVM);
            lineVM.ItemChanged += lineVM_ItemChanged;
            lineVM.PriceChanged += lineVM_PriceChanged;
            UpdateTotal();
            return lineVM;
        }

        /// <summary>
        /// With no model the getter reports SumAll; the setter notifies and then retotals under the
        /// new type.
        /// </summary>
        public QuotationSumType TotalType
        {
            get
            {
                if (Model != null)
                {
                    return Model.TotalType;
                }
                else
                {
                    return QuotationSumType.SumAll;
                }
            }
            set
            {
                if (Model != null)
                {
                    Model.TotalType = value;
                }
                this.RaisePropertyChanged(() => TotalType);
                UpdateTotal();
            }
        }

        public void UpdateTotal()
        {
            // NoSum totals are built from no lines. SumAll uses every line, extras included.
            // SumNumberedLine uses numbered lines only. Any other TotalType leaves the summary unchanged.
            // Model must be set.
            switch (Model.TotalType)
            {
                case QuotationSumType.NoSum:
                    Summary.UpdateSummary(new List<ITaxable>());
                    break;
                case QuotationSumType.SumAll:
                    Summary.UpdateSummary(Model.QuotationLines.ToList());
                    break;
                case QuotationSumType.SumNumberedLine:
                    // For lines numbered 1 and 2 plus one extra line, this totals 2 lines where
                    // SumAll totals 3.
                    Summary.UpdateSummary(Model.QuotationLines.Where(x => x.No != null).ToList());
                    break;
            }
        }
    }
}
