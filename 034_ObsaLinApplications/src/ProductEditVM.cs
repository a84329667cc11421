/*
 * Edit model for a single product. A confirmed product is appended to the package list, and a
 * confirmed category sets the model's category id and the displayed name. OnNavigatedTo fills the
 * category name, package flag and package rows from the loaded model, or seeds fields from query
 * parameters for a new product. preSave rejects an item code already held by another product, then
 * writes the package flag and rows back into the model.
 */
using System;
using System.Linq;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.ComponentModel;
using Grassland.Foundation;
using Grassland.Applications;
using ObsaLin.Applications.Properties;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism;
using Grassland.Enterprise;

namespace ObsaLin.Applications
{
    public class ProductEditVM : GrasslandEditVM<Product>
    {
        public ProductEditVM(ProductPackageVM ppvm, IEventAggregator eventService)
        {
            this.ProductPackage = ppvm;
            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(itemConfirmed);
            eventService.GetEvent<ItemConfirmEvent<ProductCategory>>().Subscribe(categoryConfirmed);
        }

        private void categoryConfirmed(ProductCategory item)
        {
            // HandleEvent gates both handlers. A confirmation published while it is false leaves
            // this model untouched.
            if (!HandleEvent) { return; }
            ProductCategoryName = item.Name;
            this.Model.ProductCategoryId = item.Id;
        }

        private void itemConfirmed(Product item)
        {
            if (!HandleEvent) { return; }
            // The product is re-read through Service by id and added with quantity 1. Confirming
            // the same product twice adds two rows.
            var p = this.Service.GetItem(item.Id.ToString());
            ProductPackage.Items.Add(new ProductPackageItem { Product = p, PackageQuantity = 1 });
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            
            if (navigationContext != null && Model != null)
            {
                // An id of zero or less counts as no category, so no lookup is made and the name
                // keeps its current value.
                if (Model.ProductCategoryId > 0)
                {
                    this.ProductCategoryName = ProductCategories.GetItem(Model.ProductCategoryId.ToString()).Name;
                }

                this.EnablePackage = Model.IsPackage;
                if (EnablePackage)
                {
                    // Each stored pair is (product id, quantity). The product is fetched by id so
                    // that the row holds the full product.
                    Model.PackageItems.ForEach(x =>
                    {
                        var p = this.Service.GetItem(x.Item1.ToString());
                        ProductPackage.Items.Add(new ProductPackageItem { Product = p, PackageQuantity = x.Item2 });
                    });
                }
            }

            // A non-empty "new" parameter overwrites Name, ItemCode and Description from the
            // "name", "productid" and "description" parameters.
            if (navigationContext != null && !String.IsNullOrEmpty(navigationContext.Parameters["new"]))
            {
                Model.Name = navigationContext.Parameters["name"];
                Model.ItemCode = navigationContext.Parameters["productid"];
                Model.Description = navigationContext.Parameters["description"];
            }
        }

        private bool enablePackage = false;
        public bool EnablePackage
        {
            get { return enablePackage; }
            set
            {
                enablePackage = value;
                RaisePropertyChanged(() => EnablePackage);
            }
        }

        protected override bool preSave(out bool isNew)
        {
            // Single quotes in the code are doubled before they go into the filter string, so A'1
            // becomes 'A''1'. A null ItemCode is searched as empty.
            var ic = this.Service.GetCollection(String.Format("it.ItemCode == '{0}'", (Model.ItemCode ?? String.Empty).Replace("'", "''")));
            // A match with a different Id means the code is taken: the user is notified, isNew is
            // set to false and base.preSave is skipped. A match with this product's own Id passes.
            if (ic.Any() && ic.First().Id != this.Model.Id)
            {
                isNew = false;
                InteractionService.Raise(
                    new Notification { Title = String.Format(Resources.Ntfcn_Error, ItemName), Content = String.Format(Resources.Ntfcn_Product_ItemExists, Model.ItemCode) });
                return false;
            }
            
            var preSaveSuccessful = base.preSave(out isNew);
            Model.IsPackage = EnablePackage;
            // PackageItems are rebuilt as (product id, quantity) tuples only when packaging is on.
            // Otherwise the stored list is kept as it was.
            if(EnablePackage)
                Model.PackageItems = this.ProductPackage.Items
                    .Select(x => Tuple.Create(x.Product.Id, x.PackageQuantity)).ToList();
            return preSaveSuccessful;
        }

        public ProductPackageVM ProductPackage { get; set; }
        private string productCategoryName;
        public string ProductCategoryName
        {
            get { return productCategoryName; }
            set
            {
                productCategoryName = value;
                RaisePropertyChanged(() => ProductCategoryName);
            }
        }

        [Dependency]
        public IServiceBase<ProductCategory> ProductCategories { get; set; }

        /// <summary>
        /// Shown as "Track Stock": true maps to StockType.Store, false to StockType.Standard, so
        /// any other stock type reads as false.
        /// </summary>
        [DisplayName("Track Stock")]
        public bool IsStore
        {
            get
            {
                return Model.Type == StockType.Store;
            }
            set
            {
                if (value) { Model.Type = StockType.Store; }
                else { Model.Type = StockType.Standard; }
            }
        }
    }
}
