/*
 * Defines the Product sidebar entry and its menu: viewing products, creating one, managing
 * categories and producing the product barcode list. Each action is gated by a security rule or a
 * CRM configuration flag read once in the constructor, and the whole menu is enabled only with
 * product view permission. Navigating to the menu also opens the product list. Category management
 * opens the multi-level or the flat category screen, depending on the MultiLevelCategory flag
 * captured at construction.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using GarbeZo.Common.DocumentGeneration;
using ObsaLin.Common;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// The attribute on this empty view class gives the sidebar header, icon and color for the
    /// menu.
    /// </summary>
    [SideBar(Header = "Product", Icon = "Cubes", Color = "#bd3758")]
    public class ProductMenuV : MenuItemV { }
    public class ProductMenuVM : MenuItemVM
    {
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        /// <summary>
        /// Read once in the constructor, so a later change to the setting affects ManageCategory
        /// only in a new instance.
        /// </summary>
        bool multiLevelCategory;

        public ProductMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // The third argument of each action is its gate. View Products always passes; New
            // Product needs the Create rule, Manage Category needs ProductCategory.Enable, and the
            // barcode list needs its Barcode setting.
            SetMenuAction("View Products", () =>
                    NavigationService.RequestNavigateData(typeof(ProductListV), DisplayMode.View), true)
                .SetMenuAction("New Product", NewProduct, secGuard.Authorized(RuleSet<EnterpriseAuthorizationRules>.Rule(x => x.Product.Create)))
                    .SetMenuSeparator()
                .SetMenuAction("Manage Category", ManageCategory, configurationManager.Set<CRMConfiguration>().Get(x => x.ProductCategory.Enable))
                    .SetMenuSeparator()
                .SetMenuActionWithName("Product Barcode List", genericReport, configurationManager.Set<CRMConfiguration>().Get(x => x.Barcode.ProductBarcodeList));
            multiLevelCategory = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.ProductCategory.MultiLevelCategory);
            Enabled = secGuard.Authorized(RuleSet<EnterpriseAuthorizationRules>.Rule(x => x.Product.View));
        }
        #region Product
        void NewProduct()
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            this.NavigationService.RequestNavigateAction(typeof(ProductEditV),query);
        }
        #endregion

        void ManageCategory()
        {
            if (multiLevelCategory)
                NavigationService.RequestNavigateData(typeof(MultiLevelProductCategoryListV), DisplayMode.View);
            else
                NavigationService.RequestNavigateData(typeof(ProductCategoriesV), DisplayMode.View);
        }
        #region Navigation
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Opening the menu shows the product list, the same screen as View Products.
            NavigationService.RequestNavigateData(typeof(ProductListV), DisplayMode.View);
        }
        #endregion
        #region Reports
        void genericReport(string actionName)
        {
            var query = new UriQuery();
            // Only the ProductBarcodeList name is handled; any other name does nothing.
            if (actionName == "ProductBarcodeList")
            {
                query.Add("targetType", typeof(ProductBarcodeListReportGenerator).AssemblyQualifiedName);
                query.Add("documentType", actionName);
                // The action name is used as both the document name and the document type.
                var documentTitle = new DocumentViewData
                {
                    DocumentName = actionName,
                    DocumentType = actionName
                };
                NavigationService.RequestDocument(typeof(ProductBarcodeListReportGenerator), documentTitle);
            }
        }
        #endregion
    }
}
