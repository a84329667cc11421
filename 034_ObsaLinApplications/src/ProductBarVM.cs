/*
 * Menu model for the product bar. Items offers View Products and New Product, MenuNavigate turns
 * the chosen key into a navigation request, and entering the section opens the product list.
 */
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Enterprise.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;

namespace ObsaLin.Applications
{
    public class ProductBarVM : MenuItemVM
    {
        public ProductBarVM()
        {
            Items = new List<StandardMenu>{ new StandardMenu("ViewProduct", "View Products"), new StandardMenu("NewProduct", "New Product")};
        }

        protected override void MenuNavigate(string menu)
        {
            switch (menu)
            {
                case "ViewProduct":
                    NavigationService.RequestNavigateData(typeof(ProductsV));
                    break;
                case "NewProduct":
                    // ProductEditVM's OnNavigatedTo checks this "new" flag before copying the
                    // name, productid and description parameters into the model. Only the flag is
                    // sent here, so those reads get nothing.
                    UriQuery query = new UriQuery();
                    query.Add("new", "new");
                    NavigationService.RequestNavigateAction(typeof(ProductEditV), query);
                    break;
                case "ManageCategory":
                    NavigationService.RequestNavigateData(typeof(ProductCategoriesV), DisplayMode.Select, null);
                    break;
                case "ImportProductData":
                    NavigationService.RequestNavigateAction(typeof(ProductImportV));
                    break;
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Runs after the base handling, so each visit to the section shows ProductsV.
            NavigationService.RequestNavigateData(typeof(ProductsV));
        }
    }
}
