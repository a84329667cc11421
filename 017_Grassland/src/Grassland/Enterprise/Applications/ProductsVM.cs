/*
 * Drives the product list screen. The constructor builds a base query that leaves out
 * material-type products, a set of labelled text filters (item code, name, description, plus one
 * per product category), and display switches read from configuration. Refresh reloads through the
 * base class and then reorders by item code. Selecting a product may open a contextual action menu
 * for it. The constructor works from its own parameters rather than the injected properties, which
 * Unity fills only after construction, while SelectItem relies on the injected
 * ConfigurationManager.
 */
using Grassland.Applications;
using Grassland.Business;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Services;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Grassland.Enterprise.Applications;
public class ProductsVM : GrasslandCollectionVM<Product>
{
    [Dependency]
    public IServiceBase<ProductCategory> ProductCategories { get; set; }

    [Dependency]
    public IConfigurationManager ConfigurationManager { get; set; }

    public bool ShowQuantity { get; set; } = false;
    public bool ShowStockQuantityInProduct { get; set; } = false;

    public List<Currency> Currencies { get; set; }
    public bool MultiCurrencyInPricing { get; set; } = false;
    public bool NormalPricing { get { return !MultiCurrencyInPricing; } }

    public ProductsVM(IEventAggregator eventService, IServiceBase<ProductCategory> productCategories, IConfigurationManager configurationManager, IServiceBase<Currency> currencies)
        : base(eventService)
    {
        // Base query excludes products whose Type flag includes Material.
        query = FlagQuery.GenerateNot($"{nameof(Product.Type)}", ProductType.Material);

        // Each entry pairs a predicate over a product and the typed search text with the label
        // shown for that filter.
        FilterActions = new List<Tuple<Func<Product, string, bool>, string>>{
            new Tuple<Func<Product, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.ItemCode, y), "Item Code"),
            new Tuple<Func<Product, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.Name, y), "Name"),
            new Tuple<Func<Product, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.Description, y), "Description"),
        };

        // Materialised once so the parent lookups below search this in-memory list rather than
        // calling the service again.
        var catList = productCategories.GetCollection().ToList();
        var categoryFilters =
            catList.Select(cat =>
            {
                var name = cat.Name;
                // The id is taken before the walk because cat is reassigned to its ancestors, and
                // the filter must match the leaf category itself; its search text is applied to
                // the product name.
                var catId = cat.Id;
                // Builds the full path by walking up parents, e.g. "Food > Dairy > Milk". First
                // throws if a parent id is missing from the list; a parent cycle ends where it
                // comes back to a category already in the path.
                var visited = new HashSet<int> { catId };
                while (cat.ParentCategory_Id.HasValue && visited.Add(cat.ParentCategory_Id.Value))
                {
                    name = catList.First(x => x.Id == cat.ParentCategory_Id).Name + " > " + name;
                    cat = catList.First(x => x.Id == cat.ParentCategory_Id);
                }

                return new Tuple<Func<Product, string, bool>, string>(
                    (x, y) => x.ProductCategoryId == catId && FilterHelper.TextFilter(x.Name, y), name);
            })
            .ToList();
        // Category filters follow the three fixed ones, sorted by their full path label.
        FilterActions.AddRange(categoryFilters.OrderBy(x => x.Item2));
        // Quantity is shown only when CRM inventory is enabled and the enterprise inventory type
        // is Basic.
        if (configurationManager.Set<CRMConfiguration>().Get(x => x.Inventory.Enable))
        {
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Inventory.Type) == InventoryConfigurationType.Basic)
            {
                ShowQuantity = true;
            }
        }
        ShowStockQuantityInProduct = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.ShowStockQuantityInProduct);
        if (ShowStockQuantityInProduct)
        {
            // Stocks are loaded with each product only when stock quantities are to be shown.
            includes = [nameof(Product.Stocks)];
        }
        // Currencies stays null unless multi-currency pricing is on, and NormalPricing flips with
        // this flag.
        if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.MultiCurrencyInPricing))
        {
            Currencies = currencies.GetCollection().ToList();
            MultiCurrencyInPricing = true;
        }
    }

    public override void Refresh()
    {
        base.Refresh();
        //Add default order by to Products.
        Items = Items.OrderBy(x => x.ItemCode);
    }

    /// <summary>
    /// New, edit and detail all open the same view.
    /// </summary>
    public override Type ItemEditView => typeof(ProductEditV);

    public override Type ItemNewView => typeof(ProductEditV);

    public override Type ItemDetailView => typeof(ProductEditV);

    protected override void SelectItem(Product item)
    {
        // The menu opens only when sticker printing is enabled and a product is selected, and it
        // receives the product id as the id query parameter.
        if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Barcode.StickerPrinting) && item != null)
        {
            var param = new Microsoft.Practices.Prism.UriQuery();
            param.Add("id", item.Id.ToString());

            if (item != null)
            {
                NavigationService.RequestContextualMenu(typeof(ProductActionV), param);
            }
        }
    }
}
