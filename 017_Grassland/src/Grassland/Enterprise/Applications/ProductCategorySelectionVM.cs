/*
 * Supplies an Id-to-name map of product categories for a selection list. The map is built on first
 * read and rebuilt on demand, with key 0 reserved for a "<< None >>" entry.
 */
using Grassland.Enterprise.Domain;
using System.Collections.Generic;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.ViewModel;
using System.Linq;
using Grassland.Domain;

namespace Grassland.Enterprise.Applications
{
    public class ProductCategorySelectionVM : NotificationObject
    {
        private Dictionary<int, string> productCategoryList;
        public Dictionary<int, string> ProductCategoryList
        {
            get
            {
                if (productCategoryList == null)
                    RefreshProductCategoryList();
                return productCategoryList;
            }
        }
        [Dependency]
        public IServiceBase<ProductCategory> ProductCategories { get; set; }

        public void RefreshProductCategoryList()
        {
            Dictionary<int, string> result = new Dictionary<int, string>();
            // Key 0 means no category. A stored category with Id 0 would make the later Add throw
            // on the duplicate key.
            result.Add(0, "<< None >>");
            // ToDictionary also throws if two categories share an Id.
            ProductCategories.GetCollection().ToDictionary(x=>x.Id, y=>y.Name).ToList().ForEach(x =>
            {
                result.Add(x.Key, x.Value);
            });
            // The field is replaced only after the new map is complete, and the change
            // notification then lets bindings reread it.
            this.productCategoryList = result;
            this.RaisePropertyChanged(() => ProductCategoryList);
        }

    }
}
