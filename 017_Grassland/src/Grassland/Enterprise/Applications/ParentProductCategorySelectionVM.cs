using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Collections.Generic;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Holds the chosen parent category and a breadcrumb of its ancestors, shown as "Root &gt;
    /// Child &gt; Leaf".
    /// </summary>
    public class ParentProductCategorySelectionVM : NotificationObject
    {
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        private ProductCategory selectedProductCategory;
        private string categoryTree;
        [Dependency]
        public IServiceBase<ProductCategory> ProductCategories { get; set; }

        public ProductCategory SelectedProductCategory
        {
            get { return selectedProductCategory; }
            set
            {
                selectedProductCategory = value;
                this.RaisePropertyChanged(() => SelectedProductCategory);
                // Setting null leaves CategoryTree showing the previous path.
                if (selectedProductCategory != null)
                {
                    this.CategoryTree = this.selectedProductCategory.Name;
                    ProductCategory currentCat = this.selectedProductCategory;
                    // Walks up through ParentCategory_Id, loading one ancestor per step. The loop
                    // ends at a category that has no parent, or where the chain comes back to a
                    // category already in the path (two categories saved as each other's parent).
                    var visited = new HashSet<int> { currentCat.Id };
                    while (currentCat.ParentCategory_Id.HasValue && visited.Add(currentCat.ParentCategory_Id.Value))
                    {
                        currentCat = this.ProductCategories.GetItemById(currentCat.ParentCategory_Id,null);
                        // Each ancestor is prepended. Starting from "Leaf", the text becomes
                        // "Child > Leaf" and then "Root > Child > Leaf".
                        this.CategoryTree = currentCat.Name + " > " + this.CategoryTree;
                    }
                }
            }
        }

        public string CategoryTree
        {
            get { return categoryTree; }
            set
            {
                categoryTree = value;
                this.RaisePropertyChanged(() => CategoryTree);
            }
        }


    }
}
