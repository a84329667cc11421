/*
 * Wraps one PurchaseRequisitionLine for binding and relays each change on the model to every
 * extension view model through LinePropertyChanged. Choosing a product copies its code, name,
 * typical unit and unit price into the model, and clearing the choice blanks those fields.
 * Validate passes only when every attached extension validates.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Enterprise.Applications;
using Grassland.Applications;
using Grassland.Declarative;
using Microsoft.Practices.Prism.ViewModel;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    public class PurchaseRequisitionLineVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        public ObservableCollection<LineExtensionPack> Extensions { get; set; }

        public PurchaseRequisitionLine Model { get; private set; }

        public PurchaseRequisitionLineVM()
            : this(new PurchaseRequisitionLine())
        {
        }
        public PurchaseRequisitionLineVM(PurchaseRequisitionLine line)
        {
            this.Model = line;
            this.Model.PropertyChanged += PurchaseRequisitionLineVM_PropertyChanged;
            this.Extensions = new ObservableCollection<LineExtensionPack>();
        }
        private void PurchaseRequisitionLineVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Walks a copy of Extensions, so a handler that adds or removes packs does not break
            // the loop.
            this.Extensions.ToList().ForEach(x => { x.ViewModel.LinePropertyChanged(this, e.PropertyName); });
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }

        /// <summary>
        /// Exposes the model's Dynamic store, or null when there is no model.
        /// </summary>
        public IDynamic DynamicStorage {
            get
            {
                if (this.Model != null)
                    return this.Model.Dynamic;
                return null;
            }
        }

        private Product selectedProduct;
        public Product SelectedProduct
        {
            get { return selectedProduct; }
            set
            {
                // The field is stored first, then the model is updated, and only then is the
                // change raised, so listeners see the model already filled.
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

        private void confirmProduct(Product item)
        {
            this.Model.Item = selectedProduct.ItemCode;
            this.Model.Description = selectedProduct.Name;
            this.Model.Unit = selectedProduct.TypicalUnit;
            this.Model.UnitValue = selectedProduct.UnitPrice;

        }
        private void resetProduct()
        {
            this.Model.Item = string.Empty;
            this.Model.Description = string.Empty;
            this.Model.Unit = string.Empty;
            // The price is cleared to null, not zero.
            this.Model.UnitValue = null;
        }

        public bool Validate()
        {
            // With no extensions the line counts as valid. Otherwise the first failing extension
            // stops the check.
            if (this.Extensions.Any())
                return this.Extensions.All(x => x.ViewModel.Validate());
            return true;
        }
    }
}
