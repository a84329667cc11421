/*
 * Applies inventory events (purchases, sales, returns, stock takes, transfers, material issues,
 * production, unpacking and manual adjustments) to products by dispatching a ProductProcessDTO on
 * its Type. A quantity-storing mode, read from configuration when the service is constructed,
 * decides the path. In Product mode most operations change Product.Quantity in place and save it
 * through the Products service. In Stock mode they hand the product, StockUnit and document link
 * to StockService. Quantity and cost adjustments go through StockTransactionService, and unpacking
 * always goes to StockService.
 */
using System;
using System.Collections.Generic;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using Grassland.Foundation;
using GarbeZo.Common;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.Domain;

namespace GarbeZo.Services.DTOServices
{
    public partial class ProductProcessDTOService : IServiceBase<ProductProcessDTO>
    {

        /// <summary>
        /// Set once in the constructor. Every mode branch below compares against Product or Stock
        /// only, so any other value makes those operations change nothing while still returning
        /// their result DTO.
        /// </summary>
        private StockQuantityStoring quantityStoring;
        private bool recordStockTransaction;
        /// <summary>
        /// Unity fills these properties by property injection after the constructor has run, so
        /// none of them can be used inside the constructor.
        /// </summary>
        [Dependency]
        public StockTransactionService StockTransactions { get; set; }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public StockService Stocks { get; set; }

        /// <summary>
        /// Reads the inventory settings through the configuration manager; the injected services
        /// are not set yet at this point.
        /// </summary>
        public ProductProcessDTOService(IConfigurationManager configurationManager)
        {
            this.quantityStoring = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.QuantityStoring);
            this.recordStockTransaction = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.RecordStockTransaction);
        }
        #region IServiceBase<ProductProcessDTO>

        /// <summary>
        /// Dispatches on model.Type and passes each operation only the DTO fields it uses.
        /// VoidReturn, VoidReturnByProduct, ProductStockTransferIn and Unpack return nothing, so
        /// for them, as for any unmatched type, Submit returns null.
        /// </summary>
        public virtual ProductProcessDTO Submit(ProductProcessDTO model)
        {
            if (model.Type == ProductProcessType.AdjustQuantity)
            {
                return this.AdjustQuantity(model.Product, model.PreviousQuantity, model.StockUnit, model.Remark);
            }
            if (model.Type == ProductProcessType.AdjustCost)
            {
                return this.AdjustCost(model.Product, model.PreviousCost, model.StockUnit, model.Remark);
            }
            if (model.Type == ProductProcessType.StockTake)
            {
                // When ActualQuantity is null the stock take falls back to StockUnit, so callers
                // may send the counted quantity in either field.
                return this.StockTake(model.ProductId, model.ExpectedQuantity, model.ActualQuantity ?? model.StockUnit, model.DocLink, model.Remark);
            }
            if (model.Type == ProductProcessType.Purchase)
            {
                return this.Purchase(model.Product, model.StockUnit, model.DocLink);
            }
            if (model.Type == ProductProcessType.Sales)
            {
                return this.Sales(model.Product, model.StockUnit, model.DocLink);
            }
            if (model.Type == ProductProcessType.SalesReturn)
            {
                // Both the originating document (BaseDoc) and the return document (DocLink) are
                // passed on, and Stock mode hands both to StockService.
                return this.SalesReturn(model.ProductId, model.StockUnit, model.BaseDoc, model.DocLink);
            }
            if (model.Type == ProductProcessType.VoidReturn)
            {
                this.VoidReturn(model.DocLink);
            }
            else if (model.Type == ProductProcessType.VoidReturnByProduct)
            {
                this.VoidReturnByProduct(model.ProductId, model.StockUnit, model.DocLink);
            }
            else if (model.Type == ProductProcessType.StockReceive)
            {
                return this.StockReceive(model.ProductId, model.StockUnit, model.DocLink);
            }
            else if (model.Type == ProductProcessType.StockIssue)
            {
                return this.StockIssue(model.ProductId, model.StockUnit, model.DocLink);
            }
            else if (model.Type == ProductProcessType.ProductStockTransferOut)
            {
                return this.ProductStockTransferOut(model.ProductId, model.StockUnit, model.DestinationStoreId, model.TransferLineId, model.DocLink);
            }
            else if (model.Type == ProductProcessType.ProductStockTransferIn)
            {
                this.ProductStockTransferIn(model.StockTransferLineId, model.EntityLink);
            }
            else if (model.Type == ProductProcessType.MaterialReturn)
            {
                return this.MaterialReturn(model.ProductId, model.StockUnit, model.DocLink);
            }
            else if (model.Type == ProductProcessType.MaterialIssue)
            {
                return this.MaterialIssue(model.MaterialId, model.StockUnit, model.DocLink);
            }
            else if (model.Type == ProductProcessType.IndirectMaterialIssue)
            {
                return this.IndirectMaterialIssue(model.RawMaterialId, model.StockUnit, model.DocLink);
            }
            else if (model.Type == ProductProcessType.Produce)
            {
                return this.Produce(model.ProductId, model.StockUnit, model.DocLink);
            }
            else if (model.Type == ProductProcessType.Unpack)
            {
                this.Unpack(model.Stock, model.DocLink);
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Records the adjustment as a stock transaction first, with the old and new quantities,
        /// then writes the new quantity onto the product and saves it in a new EnterpriseContext.
        /// It behaves the same in both quantity-storing modes. A null new quantity counts as 0, so
        /// previous 10 with no value sets Quantity to 0.
        /// </summary>
        public virtual ProductProcessDTO AdjustQuantity(Product model, double previousQuantity, StockUnit newQuantity, string remark = null)
        {
            this.StockTransactions.AdjustQuantity(model, previousQuantity, newQuantity.Quantity.GetValueOrDefault(), remark);
            // These steps run before the context is opened, so the state ApplyChanges receives
            // already includes the modified flag, the serialized Dynamic data and the new
            // quantity.
            model.EntityHandler.MarkAsModified();
            model.Dynamic.Serialize();
            model.Quantity = newQuantity.Quantity.GetValueOrDefault();
            try
            {
                // The context is disposed when the block ends. If Save throws, the exception
                // leaves this method after the stock transaction above has already been recorded.
                using (var entities = new EnterpriseContext())
                {
                    entities.ApplyChanges(model);
                    entities.Save();
                }
                return new ProductProcessDTO { Type = ProductProcessType.AdjustQuantity, Product = model };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Only records the cost change as a stock transaction; the product itself is neither
        /// altered nor saved here. A null UnitValue is passed as 0.
        /// </summary>
        public virtual ProductProcessDTO AdjustCost(Product model, decimal previousCost, StockUnit newCost, string remark = null)
        {
            this.StockTransactions.AdjustCost(model, previousCost, newCost.UnitValue.GetValueOrDefault(), remark);
            return new ProductProcessDTO { Type = ProductProcessType.AdjustCost, Product = model };
        }

        /// <summary>
        /// Acts only when a counted quantity is present; otherwise nothing changes but the result
        /// DTO is still returned. In Product mode the count replaces the stored total outright,
        /// whatever expectedquantity says: stored 10 and counted 12 gives Quantity 12. In Stock
        /// mode the expected and counted units go to StockService.StockTake.
        /// </summary>
        public virtual ProductProcessDTO StockTake(int productId, double expectedquantity, StockUnit actualquantity, EntityLink docLink, string remark)
        {
            var model = this.Products.GetItemById(productId);
            if (actualquantity.Quantity != null)
            {
                if (this.quantityStoring == StockQuantityStoring.Product)
                {
                    model.Quantity = actualquantity.Quantity.GetValueOrDefault();
                    model = this.Products.Submit(model);
                }
                else if (this.quantityStoring == StockQuantityStoring.Stock)
                {
                    // StockService.StockTake takes a StockUnit, so the expected figure is wrapped
                    // in one that carries only Quantity, with store and value fields left unset.
                    StockUnit expectedquantityFake = new StockUnit { Quantity = expectedquantity };
                    this.Stocks.StockTake(model, expectedquantityFake, actualquantity, docLink, remark);
                }

            }
            return new ProductProcessDTO { Type = ProductProcessType.StockTake, ProductId = productId };
        }

        /// <summary>
        /// Product mode adds the bought quantity to the total, so 5 on hand plus 3 bought gives 8;
        /// a null quantity adds 0. Stock mode passes the unit and document link to
        /// StockService.Buy.
        /// </summary>
        public virtual ProductProcessDTO Purchase(Product model, StockUnit unit, EntityLink documentLink)
        {
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity = model.Quantity + unit.Quantity.GetValueOrDefault();
                // The product returned by Submit replaces the local reference, so the DTO carries
                // the saved instance.
                model = this.Products.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.Buy(model, unit, documentLink);
            }
            return new ProductProcessDTO { Type = ProductProcessType.Purchase, Product = model };
        }

        /// <summary>
        /// A package's own quantity is not touched. Each PackageItems entry holds a product id
        /// (Item1) and a per-package count (Item2), and the sale is repeated for that product with
        /// the quantity multiplied: selling 2 packages with entry (7, 3) sells 6 of product 7 from
        /// the same store. Packages inside packages recurse the same way. A non-package product
        /// loses the quantity in Product mode or goes to StockService.Sell in Stock mode.
        /// </summary>
        public virtual ProductProcessDTO Sales(Product model, StockUnit unit, EntityLink documentLink)
        {
            if (model.Type.HasFlag(ProductType.Package))
            {
                model.PackageItems.ForEach(x =>
                {
                    var product = this.Products.GetItemById(x.Item1);
                    // The child unit keeps only Quantity and StoreId. If unit.Quantity is null the
                    // product is null too, and the component sale then subtracts 0.
                    this.Sales(product, new StockUnit { Quantity = unit.Quantity * x.Item2, StoreId = unit.StoreId }, documentLink);
                });
            }
            else
            {
                if (this.quantityStoring == StockQuantityStoring.Product)
                {
                    // No lower bound is applied here, so selling 4 of 3 on hand stores -1.
                    model.Quantity = model.Quantity - unit.Quantity.GetValueOrDefault();
                    model = this.Products.Submit(model);
                }
                else if (this.quantityStoring == StockQuantityStoring.Stock)
                {
                    this.Stocks.Sell(model, unit, documentLink);
                }
            }

            // For a package, the DTO returns the package product, not its components.
            return new ProductProcessDTO { Type = ProductProcessType.Sales, Product = model };
        }

        /// <summary>
        /// Loads the product by id. It then adds the returned quantity back in Product mode, or
        /// hands the unit, return document and original document to StockService.SalesReturn in
        /// Stock mode.
        /// </summary>
        public ProductProcessDTO SalesReturn(int productId, StockUnit unit, EntityLink baseDoc, EntityLink docLink)
        {
            var model = this.Products.GetItemById(productId);
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity = model.Quantity + unit.Quantity.GetValueOrDefault();
                model = this.Products.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.SalesReturn(model, unit, docLink, baseDoc);
            }
            return new ProductProcessDTO { Type = ProductProcessType.SalesReturn, ProductId = productId };
        }

        /// <summary>
        /// Only Stock mode does anything: StockService.VoidReturn acts on the return's document
        /// link. Product mode returns at once.
        /// </summary>
        public void VoidReturn(EntityLink docLink)
        {
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                return;
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.VoidReturn(docLink);
            }
        }

        /// <summary>
        /// In Product mode the given quantity is added to the product's total, so 7 on hand and 2
        /// in the unit gives 9. In Stock mode the product and unit are ignored and the call goes to
        /// StockService.VoidReturn by document link, the same as VoidReturn.
        /// </summary>
        public void VoidReturnByProduct(int productId, StockUnit unit, EntityLink docLink)
        {
            // The product is looked up through GetItem with its id turned into a string. This
            // happens in both modes, although Stock mode does not use it.
            var model = this.Products.GetItem(productId.ToString());
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity = model.Quantity + unit.Quantity.GetValueOrDefault();
                model = this.Products.Submit(model);
                return;
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.VoidReturn(docLink);
            }
        }

        /// <summary>
        /// Product mode adds the received quantity to the total; Stock mode records it with
        /// StockService.StockReceive.
        /// </summary>
        public ProductProcessDTO StockReceive(int productId, StockUnit unit, EntityLink docLink)
        {
            var model = this.Products.GetItem(productId.ToString());
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity = model.Quantity + unit.Quantity.GetValueOrDefault();
                model = this.Products.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.StockReceive(model, unit, docLink);
            }
            return new ProductProcessDTO { Type = ProductProcessType.StockReceive, ProductId = productId };
        }

        /// <summary>
        /// Product mode subtracts the issued quantity, so 10 less 4 gives 6; Stock mode passes the
        /// unit to StockService.StockIssue.
        /// </summary>
        public ProductProcessDTO StockIssue(int productId, StockUnit unit, EntityLink docLink)
        {
            var model = this.Products.GetItem(productId.ToString());
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity = model.Quantity - unit.Quantity.GetValueOrDefault();
                model = this.Products.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.StockIssue(model, unit, docLink);
            }
            return new ProductProcessDTO { Type = ProductProcessType.StockIssue, ProductId = productId };
        }

        /// <summary>
        /// Moves stock to another store only in Stock mode, where StockService.StockTransferOut
        /// receives the destination store and the transfer line id.
        /// </summary>
        public ProductProcessDTO ProductStockTransferOut(int productId, StockUnit unit, int destinationStoreId, int transferLineId, EntityLink docLink)
        {
            var model = this.Products.GetItem(productId.ToString());
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                // Department mode keeps one total for all stores, so a transfer leaves it as it
                // is. The destination store and transfer line are used in Stock mode only.
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.StockTransferOut(model, unit, destinationStoreId, transferLineId, docLink);
            }
            return new ProductProcessDTO { Type = ProductProcessType.ProductStockTransferOut, ProductId = productId };
        }

        /// <summary>
        /// Books in the receiving side of a transfer. In Stock mode every stock still in transit
        /// for the given transfer line is fetched, and each one is booked in with the same document
        /// link.
        /// </summary>
        public void ProductStockTransferIn(int stockTransferLineId, EntityLink docLink)
        {
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                // Department stock account not care about in and out time. 
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                var stocks = this.Stocks.GetInTransferStock(stockTransferLineId);
                stocks.ForEach(stock =>
                {
                    this.Stocks.StockTransferIn(stock, docLink);
                });
            }
        }

        /// <summary>
        /// Returned material adds to the product's total in Product mode and goes to
        /// StockService.MaterialReturn in Stock mode.
        /// </summary>
        public ProductProcessDTO MaterialReturn(int productId, StockUnit unit, EntityLink docLink)
        {
            var model = this.Products.GetItemById(productId);
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity = model.Quantity + unit.Quantity.GetValueOrDefault();
                model = this.Products.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.MaterialReturn(model, unit, docLink);
            }

            return new ProductProcessDTO { Type = ProductProcessType.MaterialReturn, ProductId = productId };
        }

        /// <summary>
        /// Subtracts the issued material in Product mode or calls StockService.MaterialIssue in
        /// Stock mode. The result DTO reports the id in MaterialId rather than ProductId.
        /// </summary>
        public ProductProcessDTO MaterialIssue(int materialId, StockUnit unit, EntityLink docLink)
        {
            var model = this.Products.GetItem(materialId.ToString());
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity = model.Quantity - unit.Quantity.GetValueOrDefault();
                model = this.Products.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.MaterialIssue(model, unit, docLink);
            }
            return new ProductProcessDTO { Type = ProductProcessType.MaterialIssue, MaterialId = materialId };
        }

        /// <summary>
        /// Follows the same pattern as MaterialIssue for an indirect material. The id is reported
        /// in RawMaterialId, and Stock mode uses StockService.IndirectMaterialIssue.
        /// </summary>
        public ProductProcessDTO IndirectMaterialIssue(int rawMaterialId, StockUnit unit, EntityLink docLink)
        {
            var model = this.Products.GetItem(rawMaterialId.ToString());
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity = model.Quantity - unit.Quantity.GetValueOrDefault();
                model = this.Products.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.IndirectMaterialIssue(model, unit, docLink);
            }
            return new ProductProcessDTO { Type = ProductProcessType.IndirectMaterialIssue, RawMaterialId = rawMaterialId };
        }

        /// <summary>
        /// Produced output raises the product's total in Product mode. In Stock mode it is recorded
        /// through StockService.StockReceive, the same call used for a plain receipt.
        /// </summary>
        public ProductProcessDTO Produce(int productId, StockUnit unit, EntityLink docLink)
        {
            var model = this.Products.GetItem(productId.ToString());
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity = model.Quantity + unit.Quantity.GetValueOrDefault();
                model = this.Products.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                this.Stocks.StockReceive(model, unit, docLink);
            }
            return new ProductProcessDTO { Type = ProductProcessType.Produce, ProductId = productId };
        }

        /// <summary>
        /// Delegates straight to StockService.Unpack whatever the quantity-storing mode, without
        /// loading or saving a product here.
        /// </summary>
        public void Unpack(Stock stock, EntityLink docLink)
        {
            this.Stocks.Unpack(stock, docLink);

        }
    }
}
