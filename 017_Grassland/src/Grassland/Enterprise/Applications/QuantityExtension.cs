/*
 * Checks whether enough stock exists for a document line's product and writes the outcome back
 * into the QuantityExtensionVM passed in. It loads the product. For physical products it sums
 * StockUnit quantities filtered by product id, and also by store id when the ERP configuration
 * enables multiple locations. It sets CurrentQuantity, StoreEntered, HasError and Message on the
 * view model. Non-physical products switch stock checking off instead.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Declarative;
using Grassland.Applications;
using Microsoft.Practices.Prism;
using GarbeZo.Common;

namespace Grassland.Enterprise.Applications
{
    public class QuantityExtension : LineExtension<QuantityExtensionV,QuantityExtensionVM>
    {
        /// <summary>
        /// Unity fills these [Dependency] properties by property injection, after construction.
        /// </summary>
        [Dependency]
        public ICollectionService<StockUnit> StockUnits { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        
        public void UpdateStockQuantity(QuantityExtensionVM stockChecking)
        {
            // The UriQuery string serves as the filter passed to StockUnits.GetCollection.
            var query = new UriQuery();
            query.Add("productId", stockChecking.stockChecking.StockCheckingLine.ProductId.Value.ToString());
            // ProductId.Value is read without a check because updateStockQuantity in the view
            // model returns earlier when the line has no product.
            var product=Products.GetItemById(stockChecking.stockChecking.StockCheckingLine.ProductId.Value);
            if (product.Type.HasFlag(ProductType.Physical))
            {
                if (!ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation))
                {
                    stockChecking.StoreEntered = true;
                    // Example: stock units of 3 and 4 against a line quantity of 10 give 7 < 10,
                    // so "Not Enough Stock". A null line quantity counts as 0, so it never errors.
                    stockChecking.CurrentQuantity = StockUnits.GetCollection(query.ToString()).Sum(y => y.Quantity) ?? 0;
                    if (stockChecking.CurrentQuantity < (stockChecking.stockChecking.StockCheckingLine.Quantity ?? 0))
                    {
                        stockChecking.HasError = true;
                        stockChecking.Message = "Not Enough Stock";
                    }
                    else
                    {
                        stockChecking.HasError = false;
                    }
                }
                else
                {
                    // With multiple locations, a store is required. Without one, the line is
                    // marked as an error with "Select Store" and StoreEntered false, so Validate
                    // fails.
                    if (stockChecking.storeSelect.StoreId != null)
                    {
                        stockChecking.StoreEntered = true;
                        query.Add("storeId", stockChecking.storeSelect.StoreId.Value.ToString());
                        stockChecking.CurrentQuantity = StockUnits.GetCollection(query.ToString()).Sum(y => y.Quantity) ?? 0;
                        if (stockChecking.CurrentQuantity < (stockChecking.stockChecking.StockCheckingLine.Quantity ?? 0))
                        {
                            stockChecking.HasError = true;
                            stockChecking.Message = "Not Enough Stock";
                        }
                        else
                        {
                            stockChecking.HasError = false;
                        }
                    }
                    else
                    {
                        stockChecking.StoreEntered = false;
                        stockChecking.HasError = true;
                        stockChecking.Message = "Select Store";
                    }
                }

            }
            else
            {
                // Services and other non-physical products are not stock-checked. CurrentQuantity
                // is left as it was.
                stockChecking.StockChecking = false;
                stockChecking.HasError = false;
            }
        }

    }
}
