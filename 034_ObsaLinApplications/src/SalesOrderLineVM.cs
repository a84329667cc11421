/*
 * Wraps one sales order line for editing and fills its product fields from a chosen product.
 * Setting SelectedProduct copies item code, name, typical unit, unit price and tax code into the
 * wrapped line, or blanks them when set to null. Only after that does it raise the change
 * notification, so bindings see the model already filled.
 */
using System.Linq.Expressions;
using Grassland.Declarative;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Domain;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    public class SalesOrderLineVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        public SalesOrderLine Model { get; private set; }

        public SalesOrderLineVM()
            : this(new SalesOrderLine())
        {
            
        }

        /// <summary>
        /// Subscribes to the wrapped line's change events; the subscription is never removed here,
        /// so the line keeps a reference to this view model.
        /// </summary>
        public SalesOrderLineVM(SalesOrderLine line) : base() 
        {
            this.Model = line;
            this.Model.PropertyChanged += Model_PropertyChanged;
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        /// <summary>
        /// Explicit interface member that re-raises already built event args through NotifyHelper
        /// instead of creating them from a property name.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }

        private Product selectedProduct;
        public Product SelectedProduct
        {
            get { return selectedProduct; }
            set
            {
                this.selectedProduct = value;
                if (selectedProduct != null)
                {
                    confirmProduct(selectedProduct);
                }
                else { resetProduct(); }
                this.RaisePropertyChanged(() => this.SelectedProduct);
            }
        }

        private void confirmProduct(Product item)
        {
            this.Model.Item = selectedProduct.ItemCode;
            this.Model.Description = selectedProduct.Name;
            this.Model.Unit = selectedProduct.TypicalUnit;
            this.Model.UnitValue = selectedProduct.UnitPrice;
            this.Model.TaxChargeCode = selectedProduct.TaxCode;
        }

        /// <summary>
        /// Clearing leaves the text fields as empty strings rather than null, while UnitValue
        /// becomes null so no price remains on the line.
        /// </summary>
        private void resetProduct()
        {
            this.Model.Item = string.Empty;
            this.Model.Description = string.Empty;
            this.Model.Unit = string.Empty;
            this.Model.UnitValue = null;
            this.Model.TaxChargeCode = string.Empty;
        }

    }
}
