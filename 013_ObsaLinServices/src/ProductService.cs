/*
 * Updates a product's stored quantity or unit cost and persists it. The two simple overloads write
 * the caller's own instance: they mark it modified, serialize its dynamic data, then apply and
 * save it through a data context resolved from the container under ContainerName. The stock
 * movement methods instead reload the product by id, set or shift Quantity or UnitCost, and pass
 * it to Submit, returning Submit's result. A null StockUnit quantity counts as zero.
 */
using System;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Services;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain.DTO;

namespace ObsaLin.Services
{
    public class ProductService : ObsaLinService<Product>
    {
        public void AdjustQuantity(Product model, double quantity)
        {
            model.Quantity = quantity;
            // Marking and serializing happen before ApplyChanges, so the context receives the
            // entity already flagged as modified with current dynamic data.
            model.EntityHandler.MarkAsModified();
            model.Dynamic.Serialize();
            try
            {
                // A fresh context is resolved per call, and the using block disposes it even when
                // Save throws.
                using (var entities = Container.Resolve<IGrasslandDataContext>(ContainerName))
                {
                    entities.ApplyChanges(model);
                    entities.Save();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void AdjustCost(Product model, decimal cost)
        {
            model.UnitCost = cost;
            model.EntityHandler.MarkAsModified();
            model.Dynamic.Serialize();
            try
            {
                using (var entities = Container.Resolve<IGrasslandDataContext>(ContainerName))
                {
                    entities.ApplyChanges(model);
                    entities.Save();

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Product AdjustQuantity(Product model, double previousQuantity, StockUnit newQuantity, string remark)
        {
            // Reloads by id, so the new quantity is applied to the stored product rather than the
            // caller's copy; a null Quantity sets stock to 0.
            Product product = GetItem(model.Id.ToString());
            product.Quantity = newQuantity.Quantity ?? 0;
            return Submit(product);
        }

        public Product AdjustCost(Product model, decimal previousCost, StockUnit newCost, string remark)
        {
            Product product = GetItem(model.Id.ToString());
            // UnitValue is assigned as it is, without the zero fallback used for quantities.
            product.UnitCost = newCost.UnitValue;
            return Submit(product);
        }

        public Product StockTake(int productId, double expectedquantity, StockUnit actualquantity, EntityLink docLink, string remark)
        {
            // Looks up by integer id through GetItemById, unlike the string-keyed GetItem used by
            // the other movements; the counted quantity replaces the stored one.
            Product product = GetItemById(productId);
            product.Quantity = actualquantity.Quantity ?? 0;
            return Submit(product);
        }

        public Product Purchase(Product model, StockUnit unit, EntityLink docLink)
        {
            Product product = GetItem(model.Id.ToString());
            // Example: stored 10 plus a unit of 3 gives 13, and a null unit quantity leaves 10.
            product.Quantity = product.Quantity + (unit.Quantity ?? 0);
            return Submit(product);
        }


        public Product Sales(Product model, StockUnit unit, EntityLink docLink)
        {
            Product product = GetItem(model.Id.ToString());
            // The subtraction has no lower bound, so stored 2 minus 5 stores -3.
            product.Quantity = product.Quantity - (unit.Quantity ?? 0);
            return Submit(product);
        }


        public Product SalesReturn(int productId, StockUnit unit, EntityLink baseDoc, EntityLink docLink)
        {
            Product product = GetItem(productId.ToString());
            product.Quantity = product.Quantity + (unit.Quantity ?? 0);
            return Submit(product);
        }


        public Product StockReceive(int productId, StockUnit unit, EntityLink docLink)
        {
            Product product = GetItem(productId.ToString());
            product.Quantity = product.Quantity + (unit.Quantity ?? 0);
            return Submit(product);
        }


        public Product StockIssue(int productId, StockUnit unit, EntityLink docLink)
        {
            Product product = GetItem(productId.ToString());
            product.Quantity = product.Quantity - (unit.Quantity ?? 0);
            return Submit(product);
        }

        public void ProductStockTransferIn(int stockTransferLineId, EntityLink entityLink)
        {
        }


        public Product ProductStockTransferOut(int productId, StockUnit unit, int destinationStoreId, int transferLineId, EntityLink docLink)
        {
            return null;
        }

        public void VoidReturnByProduct(int productId, StockUnit unit, EntityLink docLink)
        {
            // Adds the quantity back to stock, like a sales return; Submit's returned product is
            // discarded.
            Product product = GetItemById(productId);
            product.Quantity = product.Quantity + (unit.Quantity ?? 0);
            Submit(product);
        }
    }
}
