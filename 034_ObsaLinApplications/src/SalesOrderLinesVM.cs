/*
 * Edits the lines and payment receipts of one sales order and keeps its summary totals current.
 * The constructor builds one receipt row per payment method and subscribes to each, so a change to
 * a row's UnitValue recalculates the summary through UpdateTotal. Assigning Model rebuilds the
 * line view models and copies the order's stored receipts into the matching rows; it reads
 * SalesOrderReceipts and Summary, which the constructor sets. Add, CreateLine and Remove change
 * both the view-model collection and the order's own SalesOrderLines so the two stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using ObsaLin.Common;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    public class SalesOrderLinesVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Unity fills this by property injection after the constructor runs, so it is still null
        /// inside the constructor.
        /// </summary>
        [Dependency]
        public ProductSearchVM ProductSearch { get; set; }
        
        private ObservableCollection<SalesOrderLineVM> _salesOrderLines;
        [RaiseChanged]
        public ObservableCollection<SalesOrderLineVM> SalesOrderLines
        {
            get { return _salesOrderLines; }
            set { _salesOrderLines = value; }
        }

        public List<SalesOrderPaymentVM> SalesOrderReceipts { get; set; }

        private SalesOrder model;

        public SalesOrder Model
        {
            get { return model; }
            set
            {
                model = value;
                // Lines are wrapped and sorted by their Order value, so the view shows them in
                // that sequence whatever their position in the model collection.
                this.SalesOrderLines = new ObservableCollection<SalesOrderLineVM>
                    ((from x in model.SalesOrderLines
                      select new SalesOrderLineVM(x)).OrderBy(x => x.Model.Order));
                // Resets every receipt row to an empty receipt's values before the stored ones are copied.
                var emptyReceipt = new SalesOrderReceipt();
                SalesOrderReceipts.ForEach(r =>
                {
                    r.PaymentDetail = emptyReceipt.PaymentDetail;
                    r.UnitValue = emptyReceipt.UnitValue;
                });
                // Each stored receipt is matched to the receipt row with the same PaymentMethodId;
                // rows with no stored receipt keep the empty values set above.
                model.SalesOrderReceipts.ToList().ForEach(x => 
                {
                    SalesOrderReceipts.SingleOrDefault(y => y.PaymentMethodId == x.PaymentMethodId).PaymentDetail = x.PaymentDetail;
                    SalesOrderReceipts.SingleOrDefault(y => y.PaymentMethodId == x.PaymentMethodId).UnitValue = x.UnitValue;
                });
                this.Summary.Currency = model.Currency;
                this.RaisePropertyChanged(() => Model);

            }
        }

        public SalesOrderSummaryVM Summary { get; set; }

        public SalesOrderLineVM SelectedLine { get; set; }

        public bool EnableTaxCode { get; set; }

        public SalesOrderLinesVM(IUnityContainer container, 
            SalesOrderSummaryVM summaryVM, 
            IConfigurationManager configurationManager)
        {
            this.Summary = summaryVM;
            // One row per payment method returned by the collection service, carrying only its Id
            // and Name; amounts and details are filled later when Model is set.
            this.SalesOrderReceipts = ((ICollectionService<PaymentMethod>)container.Resolve<IServiceBase<PaymentMethod>>()).GetCollection(null, null).Select(x => new SalesOrderPaymentVM()
                {
                    PaymentMethodId = x.Id,
                    PaymentMethod = x.Name,
                }).ToList();
            this.SalesOrderReceipts.ForEach(x => { x.PropertyChanged += x_PropertyChanged; });
            this.EnableTaxCode = configurationManager
                .Set<EnterpriseConfiguration>()
                .Get<bool>(x=>x.Product.EnableTaxCode);
            
        }

        private void x_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UnitValue") { UpdateTotal(); }
        }


        private ICommand addCommand;

        public ICommand AddCommand
        {
            get
            {
                return addCommand ?? (addCommand = new DelegateCommand(add, canAdd));
            }
        }

        private void add()
        {
            // The new number counts only lines that already have one; with lines numbered 1, 2 and
            // 3 plus one unnumbered line, the new line gets 4.
            SalesOrderLine newLine = new SalesOrderLine() { No = Model.SalesOrderLines.Count(x => x.No.HasValue) + 1 };
            // The line is added to the order first and then wrapped, so both collections hold the
            // same SalesOrderLine instance.
            this.Model.SalesOrderLines.Add(newLine);

            SalesOrderLineVM newLineVM = new SalesOrderLineVM(newLine);
            this.SalesOrderLines.Add(newLineVM);
        }
        private bool canAdd()
        {
            return true;
        }

        private SalesOrderLineVM addLine()
        {
            SalesOrderLine newLine = new SalesOrderLine() { No = Model.SalesOrderLines.Count(x => x.No.HasValue) + 1 };
            this.Model.SalesOrderLines.Add(newLine);

            SalesOrderLineVM newLineVM = new SalesOrderLineVM(newLine);
            this.SalesOrderLines.Add(newLineVM);
            return newLineVM;
        }

        public SalesOrderLineVM CreateLine(Product product)
        {
            SalesOrderLineVM lineVM = addLine();
            lineVM.Model.ProductId = product.Id;
            // ProductId is set directly, then SelectedProduct copies the product's code, name,
            // unit, price and tax code into the line; quantity starts at 1.
            lineVM.SelectedProduct = product;
            lineVM.Model.Quantity = 1.0;
            return lineVM;
        }

        public SalesOrderLineVM CreateLine(Stock stockWithProduct)
        {
            SalesOrderLineVM lineVM = addLine();
            lineVM.Model.ProductId = stockWithProduct.Product.Id;
            lineVM.SelectedProduct = stockWithProduct.Product;

            // Only stock carrying serials changes the quantity and serial list; without serials
            // the line keeps the quantity a new line starts with.
            if(stockWithProduct.Serials != null && stockWithProduct.Serials.Any())
            {
                if (lineVM.Model.Quantity.HasValue) { lineVM.Model.Quantity = lineVM.Model.Quantity + 1; }
                else { lineVM.Model.Quantity = 1.0; }
                // The serial list lives in the line's dynamic properties; a missing list starts
                // empty, only the first serial of the stock is appended, and a copy of the list is
                // stored back.
                var serials = lineVM.Model.Dynamic.GetProperty<List<String>>("Serials");
                if(serials == null) { serials = new List<string>(); }

                serials.Add(stockWithProduct.Serials.First().Serial);
                lineVM.Model.Dynamic.SetProperty("Serials", serials.ToList());
            }
            return lineVM;
        }

        private ICommand removeCommand;

        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand ?? (removeCommand = new DelegateCommand<SalesOrderLineVM>(Remove, CanRemove));
            }
        }

        private void Remove(SalesOrderLineVM item)
        {
            SalesOrderLines.Remove(item);
            Model.SalesOrderLines.Remove(item.Model);
            // Besides dropping the line from both collections, the removal is recorded against the
            // SalesOrderLines property through the order's entity handler.
            Model.EntityHandler.RecordRemovalFromCollectionProperties("SalesOrderLines", item.Model);
            // Renumbers the remaining numbered lines 1..n in list sequence; removing line 2 of 4
            // turns 3 and 4 into 2 and 3.
            var numberedLines = SalesOrderLines.Select(x=>x.Model).Where(x=>x.No.HasValue).ToList();
            numberedLines.ForEach(x=>x.No = numberedLines.IndexOf(x) + 1);
        }

        private bool CanRemove(SalesOrderLineVM item)
        {
            return item != null;
        }


        public void UpdateTotal()
        {
            // Receipts are passed as fresh SalesOrderReceipt objects holding only UnitValue, so
            // the summary sees the amount of each receipt row but no payment details.
            Summary.UpdateSummary(Model.SalesOrderLines.ToList(), 
                SalesOrderReceipts.Select(x=>
                    new SalesOrderReceipt
                    {
                        UnitValue = x.UnitValue
                    }).ToList());
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }
    }
}
