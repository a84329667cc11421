/*
 * Wraps one invoice line domain object for editing in the view and keeps it in step with the
 * chosen product. Setting a product copies its item code, name, unit, price and tax code into the
 * model, and clearing it blanks those fields. Each property change on the model is passed to every
 * registered line extension, and the line is valid only when all extensions validate. The model
 * itself is handed out as the stock-checking line, and its quantity gives the number of serials
 * required.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using FontAwesome.WPF;
using Aviad.WPF.Extensions;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using ObsaLin.Common;
using Grassland.Enterprise.Applications;
using GarbeZo.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Grassland.Declarative;
using Grassland.Applications;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    public class InvoiceLineVM : NotificationObject, IWithSerialSelect, IWithStockChecking, INotifyPropertyChangedAmendment
    {
        public Product selectedProduct;
        public Product SelectedProduct
        {
            get{ return selectedProduct;}
            // Stores the value, then fills or clears the model fields, and only then raises the
            // change, so listeners already see the updated model.
            set
            {
                selectedProduct = value;
                if (selectedProduct != null)
                {
                    confirmProduct(selectedProduct);
                }
                else
                {
                    resetProduct();
                }
                
                this.RaisePropertyChanged(() => SelectedProduct);
            }
        }

        private double total;
        [RaiseChanged]
        public double Total
        {
            get { return total; }
            set { total = value; }
        }

        public ObservableCollection<LineExtensionPack> Extensions { get; set; }


        /// <summary>
        /// Starts with a fresh empty domain line, so Model is never null after either constructor.
        /// </summary>
        public InvoiceLineVM()
            : this(new Grassland.Enterprise.Domain.InvoiceLine())
        {

        }


        public InvoiceLineVM(Grassland.Enterprise.Domain.InvoiceLine line)
        {
            Model = line;
            Model.PropertyChanged += InvoiceLineVM_PropertyChanged;
            Extensions = new ObservableCollection<LineExtensionPack>();
        }

        /// <summary>
        /// Forwards the changed model property name to each extension's view model. ToList iterates
        /// over a copy, so a handler that changes Extensions does not break the loop.
        /// </summary>
        void InvoiceLineVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Extensions.ToList().ForEach(
                x => x.ViewModel.LinePropertyChanged(this, e.PropertyName));
        }

        public Grassland.Enterprise.Domain.InvoiceLine Model{get;private set;}

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        /// <summary>
        /// Raises the given arguments unchanged through the helper, so callers can send a prepared
        /// PropertyChangedEventArgs.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }

        public Grassland.Foundation.IDynamic DynamicStorage
        {
            // Returns null when there is no model, instead of throwing.
            get { return Model == null ? null : Model.Dynamic; }
        }

        private double? currentQuantity;
        [RaiseChanged]
        public double? CurrentQuantity
        {
            get { return currentQuantity; }
            set { currentQuantity = value; }
        }


        /// <summary>
        /// Copies the five product values onto the model. Each assignment can raise a model change
        /// that reaches the extensions.
        /// </summary>
        private void confirmProduct(Product item)
        {
            Model.Item = selectedProduct.ItemCode;
            Model.Description = selectedProduct.Name;
            Model.Unit = selectedProduct.TypicalUnit;
            Model.UnitValue = selectedProduct.UnitPrice;
            Model.TaxChargeCode = selectedProduct.TaxCode;
        }

        /// <summary>
        /// Text fields become empty strings and the price becomes null, so the line shows no stale
        /// product data.
        /// </summary>
        private void resetProduct()
        {
            Model.Item = string.Empty;
            Model.Description = string.Empty;
            Model.Unit = string.Empty;
            Model.UnitValue = null;
            Model.TaxChargeCode = string.Empty;
        }

        /// <summary>
        /// With no extensions the line counts as valid. Otherwise All stops at the first extension
        /// that fails, and later extensions are not validated.
        /// </summary>
        public bool Validate()
        {
            if (Extensions.Any())
            {
                return Extensions.All(x => x.ViewModel.Validate());
            }
            else
            {
                return true;
            }
        }

        public int SerialQuantityRequired
        {
            // A null quantity gives 0, and the cast truncates, so a quantity of 2.7 requires 2
            // serials.
            get { return Model == null ? 0 : (int)(Model.Quantity ?? 0); }
        }
        public void RefreshSerialRequirement()
        {

        }

        public IStockQuantityChecking StockCheckingLine
        {
            // The domain line serves as the stock-checking object, so stock checks read the same
            // quantity the view edits.
            get { return Model; }
        }
    }

    /// <summary>
    /// Pairs an extension's visual element with the view model that receives line changes and takes
    /// part in Validate.
    /// </summary>
    public class LineExtensionPack
    {
        public FrameworkElement View { get; set; }

        public ILineExtension ViewModel { get; set; }
    }
}
