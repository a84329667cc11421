/*
 * Sets up the product list grid from configuration and the user's rights. It picks which columns
 * exist and which bind their visibility to this view model's flags. It also adds one filter per
 * product category, labelled with the category's full path. Whenever Items is assigned, each
 * product gets its category object from the cached list and, under multi-currency pricing, a
 * formatted price string. Queries add the Stocks include when stock quantity is shown. Selecting
 * an item opens the product's contextual ribbon when sticker printing is enabled.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grassland.Enterprise.Applications
{
    [AutoCommands]
    public class ProductListVM : ListVM<Product>
    {
        [Dependency]
        public IServiceBase<ProductCategory> ProductCategories { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// These property names are referenced as strings in visibilityPath arguments below, so
        /// renaming one silently breaks that column's visibility binding.
        /// </summary>
        public bool ShowQuantity { get; set; }
        public bool ShowStockQuantityInProduct { get; set; }
        public bool ShowBrand { get; set; }
        public bool EnableCategory { get; set; }
        public bool EnableEditLink { get; set; }
        public List<Currency> Currencies { get; set; }
        public bool MultiCurrencyInPricing { get; set; }
        /// <summary>
        /// The two Unit Price columns bind to NormalPricing and MultiCurrencyInPricing
        /// respectively, so at most one is visible.
        /// </summary>
        public bool NormalPricing { get { return !MultiCurrencyInPricing; } }

        public ProductListVM(
            IEventAggregator eventService,
            IServiceBase<ProductCategory> productCategories,
            IConfigurationManager configurationManager,
            IServiceBase<Currency> currencies,
            IGrasslandSecurityGuard secGuard
            ) : base(typeof(ProductListV),typeof(ProductActionV))
        {
            ShowBrand = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.Field.Brand);

            // ShowQuantity is true only when CRM inventory is enabled and the enterprise inventory
            // type is Basic; otherwise the stock quantity column is used instead.
            if(configurationManager.Set<CRMConfiguration>().Get(x => x.Inventory.Enable))
            {
                if(configurationManager.Set<EnterpriseConfiguration>().Get(x=> x.Inventory.Type) == InventoryConfigurationType.Basic)
                {
                    ShowQuantity = true;
                }
            }

            ShowStockQuantityInProduct = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.ShowStockQuantityInProduct);
            EnableCategory = configurationManager.Set<CRMConfiguration>().Get(x => x.ProductCategory.Enable);
            // Users allowed to update products get Item Code rendered as a link that invokes
            // ViewCommand; others get a plain column.
            EnableEditLink = secGuard.Authorized(RuleSet<EnterpriseAuthorizationRules>.Rule(x=> x.Product.Update));

            if (!EnableEditLink)
            {
                SetColumn(x => x.ItemCode, "Item Code",true);
            }
            else
            {
                SetColumn(x => x.ItemCode, null, true,0, columnTemplate: DataGridColumnHelper.GenerateLink("Item Code", "ItemCode", "ViewCommand"));
            }
                
            SetColumn(x => x.Name).SetColumn(x=> x.Description);

            if (ShowBrand)
            {
                SetColumn(x => x.Brand, visibilityPath: "ShowBrand", width: 120);
            }

            if (EnableCategory)
            {
                SetColumn(x => x.ProductCategory.Name, "Category");
            }

            if (ShowQuantity)
            {
                SetColumn(x => x.Quantity,visibilityPath: "ShowQuantity",width: 100);
            }
            else
            {
                // This column shows StockQuantity under the header "Quantity", and its visibility
                // follows ShowStockQuantityInProduct.
                SetColumn(x => x.StockQuantity, "Quantity", visibilityPath: "ShowStockQuantityInProduct", width: 100);
            }

            // The multi-currency price column has no Product expression and binds to
            // Extension.CurrencyUnitPrice instead. MultiCurrencyInPricing is set only at the end
            // of the constructor, so this column relies on its visibility binding.
            SetColumn(x => x.TypicalUnit, "Unit", width: 60)
                .SetColumn(x => x.UnitPrice, "Unit Price", format: "f2", visibilityPath: "NormalPricing", width: 60)
                .SetColumn<object>(null, "Unit Price", format: "f2", visibilityPath: "MultiCurrencyInPricing", bindingBase: new System.Windows.Data.Binding("Extension.CurrencyUnitPrice"), width: 120)
                .SetColumn(x => x.Audit.UpdatedDate, "Last Update", columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120.0));

            if(EnableCategory)
            {
                // Cached in a field so the Items setter can attach categories without another
                // lookup.
                catList = productCategories.GetCollection().ToList();

                // Each filter label is the full path from the root, e.g. "Tools > Hand > Saws". A
                // parent id missing from the list makes First throw; a cycle in the parent chain
                // ends where it comes back to a category already in the path.
                categoryFilters = catList.Select(cat=> {
                    string catString = cat.Name;
                    int catValue = cat.Id;
                    var visited = new HashSet<int> { catValue };

                    // visited.Add returns false for an id already in the path, ending the loop; a
                    // category that is its own parent stops at once.
                    while(cat.ParentCategory_Id != null && visited.Add(cat.ParentCategory_Id.Value))
                    {
                        catString = catList.First(x=> x.Id == cat.ParentCategory_Id).Name + " > " + catString;
                        cat = catList.First(x=> x.Id == cat.ParentCategory_Id);
                    }
                    
                    // Only the category id is formatted here; the {0} placeholder is left in the
                    // text. Category 7 yields "it.ItemCode LIKE '%{0}%' AND it.ProductCategoryId =
                    // 7".
                    return new Tuple<string, string, Type>(catString, "it.ItemCode LIKE '%{0}%' AND " + string.Format("it.ProductCategoryId = {0}", catValue), typeof(Type));
                }).ToList();

                categoryFilters.ForEach(x => ListTopBar.Filters.Add(x));
            }

            // Currencies are loaded only in this mode; the Items setter reads them only when
            // MultiCurrencyInPricing is true.
            if(configurationManager.Set<EnterpriseConfiguration>().Get(x=> x.Product.MultiCurrencyInPricing))
            {
                Currencies = currencies.GetCollection().ToList();
                MultiCurrencyInPricing = true;
            }
        }

        /// <summary>
        /// Stays null when categories are disabled, which the Items setter checks before using it.
        /// </summary>
        List<ProductCategory> catList;
        List<Tuple<string, string, Type>> categoryFilters;

        public override List<Product> Items
        {
            get => base.Items; set
            {
                // Enrichment runs after the base setter, on every assignment of the list.
                base.Items = value;
                
                items?.ToList().ForEach(x => 
                {

                    if(x.ProductCategoryId != null && catList != null)
                    {
                        // Find yields null when the id is not in the cached list, leaving the
                        // product without a category.
                        x.ProductCategory = catList.Find(y=> y.Id == x.ProductCategoryId);
                    }


                    if(MultiCurrencyInPricing)
                    {
                        // A positive CurrencyId with a matching currency formats the price with
                        // that currency's NumberFormat. An id of 0 or below uses the current
                        // culture's currency format. A positive id with no match leaves
                        // CurrencyUnitPrice unset.
                        int currencyId = ((IDynamic)x.Dynamic).GetProperty<int>("CurrencyId");
                        
                        if(currencyId > 0)
                        {
                            Currency selectedCurrency = Currencies.FirstOrDefault(y=> y.Id == currencyId);

                            if(selectedCurrency != null)
                            {
                                ((IDynamic)x.Dynamic).SetProperty("CurrencyUnitPrice", x.UnitPrice.ToString("c", selectedCurrency.NumberFormat));
                            }
                        }
                        else
                        {
                            ((IDynamic)x.Dynamic).SetProperty("CurrencyUnitPrice", x.UnitPrice.ToString("c"));
                        }
                    }
                    
                });
            }
        }

        protected override Foundation.DTO.QueryModel processQuery(Foundation.DTO.QueryModel model)
        {
            var r= base.processQuery(model);

            // Replaces whatever Includes the base produced with just Stocks.
            if (ShowStockQuantityInProduct)
                r.Includes = new string[] { "Stocks" };

            return r;
        }

        /// <summary>
        /// Edit, new and detail all open the same ProductEditV.
        /// </summary>
        public override Type ItemEditView => typeof(ProductEditV);

        public override Type ItemNewView => typeof(ProductEditV);

        public override Type ItemDetailView => typeof(ProductEditV);

        protected override void SelectItem(Product item)
        {
            // The contextual menu opens only when sticker printing is enabled and an item is
            // selected; the product id is passed under the key "id".
            if(ConfigurationManager.Set<CRMConfiguration>().Get(x=>x.Barcode.StickerPrinting))
            {
                if(item != null)
                {
                    Microsoft.Practices.Prism.UriQuery query = new Microsoft.Practices.Prism.UriQuery();
                    query.Add("id", item.Id.ToString());
                    if(item != null)
                        NavigationService.RequestContextualMenu(typeof(ProductActionV), query);
                }
            }
        }
    }
}
