/*
 * Form extension that, given a product, looks up the product named by its BaseProductId and
 * exposes it as SelectedProduct beside Model. Both properties notify through
 * OnQuickPropertyChanged with their previous value, and the saving hooks do nothing.
 */
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Linq;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class BaseProductFormVM : NotificationObject, Grassland.Applications.IFormExtension
    {
        [Dependency]
        public ProductSearchVM ProductSearch { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        #region Model: Get/Set Property.

        [RaiseChanged()]
        public Product Model
        {
            get { return this.model; }
            set
            {
                var prev = this.Model;
                this.model = value;
                this.OnQuickPropertyChanged(x => x.Model, prev);
            }
        }
        private Product model;

        #endregion

        #region SelectedProduct: Get/Set Property.

        [RaiseChanged()]
        public Product SelectedProduct
        {
            get { return this.selectedProduct; }
            set
            {
                var prev = this.SelectedProduct;
                this.selectedProduct = value;
                this.OnQuickPropertyChanged(x => x.SelectedProduct, prev);
            }
        }
        private Product selectedProduct;

        #endregion

        /// <summary>
        /// Service that SetModel queries by id for the base product.
        /// </summary>
        [Dependency]
        public IServiceBase<Product> BaseProduct { get; set; }

        public void ModelSaved<T>(T model)
        {
        }

        public void SavingModel<T>(T model)
        {
        }

        public void SetModel<T>(T model)
        {
            this.Model = model as Product;

            // For example, BaseProductId 42 gives "it.Id = 42". The collection is queried once to
            // test for rows and again to take its last one. With no id or no row, SelectedProduct
            // keeps whatever value it had.
            if (this.Model.BaseProductId.HasValue)
            {
                var condition = string.Format("it.Id = {0}", this.Model.BaseProductId.Value);
                if(this.BaseProduct.GetCollection(condition).Count() > 0)
                {
                    this.SelectedProduct = this.BaseProduct.GetCollection(condition).LastOrDefault();
                }
            }
        }

        public string ViewName
        {
            get { return "Base Product"; }
        }
    }
}
