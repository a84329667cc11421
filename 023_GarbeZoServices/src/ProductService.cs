/*
 * Routes each stock movement of a product either to the product's own Quantity or to an injected
 * per-store StockService, depending on a quantity-storing mode read from ERP configuration in the
 * constructor. In Product mode the branching methods change model.Quantity and persist it through
 * Submit. In Stock mode they pass the unit and document link to the matching StockService call.
 * Packages are expanded recursively into their component products, with each quantity scaled by
 * the component's multiplier. The Stocks and StockTransactions dependency properties must be
 * injected before the methods that use them are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Services;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;

using Microsoft.Practices.Unity;
using GarbeZo.Common;
using ObsaLin.Common;
using System.Linq.Expressions;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Domain;

namespace GarbeZo.Services
{
    public class ProductService
        : GarbeZoService<Product>, IProductStockService
    {
        /// <summary>
        /// Selects the branch in every mode-checking method; a value that is neither Product nor
        /// Stock makes those methods change nothing.
        /// </summary>
        private StockQuantityStoring quantityStoring;
        private bool recordStockTransaction;

        [Dependency]
        public StockTransactionService StockTransactions { get; set; }

        [Dependency]
        public StockService Stocks { get; set; }


        public ProductService(IConfigurationManager configurationManager)
        {
            // Both settings are read once here and kept in fields, so a later configuration change
            // does not reach an existing instance.
            quantityStoring = configurationManager.Set<ERPConfiguration>().Get<StockQuantityStoring>(x => x.Inventory.QuantityStoring);
            recordStockTransaction = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.RecordStockTransaction);
        }

        /// <summary>
        /// Subtracts straight from model.Quantity whatever quantityStoring is, and saves through a
        /// fresh data context resolved by ContainerName rather than through Submit. Marking the
        /// entity modified and serializing Dynamic first makes ApplyChanges treat it as an update
        /// that carries its current dynamic fields.
        /// </summary>
        public void deductStock(Product model, double quantity)
        {
            model.EntityHandler.MarkAsModified();
            model.Dynamic.Serialize();

            model.Quantity -= quantity;

            try
            {
                using (var dep = Container.Resolve<IGrasslandDataContext>(this.ContainerName))
                {
                    dep.ApplyChanges(model);
                    dep.Save();                   
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same direct save path as deductStock, but adds the quantity.
        /// </summary>
        public void addStock(Product model, double quantity)
        {
            model.EntityHandler.MarkAsModified();
            model.Dynamic.Serialize();
            model.Quantity += quantity;

            try
            {
                using (var dep = Container.Resolve<IGrasslandDataContext>(this.ContainerName))
                {
                    dep.ApplyChanges(model);
                    dep.Save();                   
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Records the adjustment with StockTransactions first, then stores the new value as an
        /// absolute quantity and saves it directly. Example: previousQuantity 10 and
        /// newQuantity.Quantity 7 set Quantity to 7, not 3; a null Quantity is treated as 0.
        /// </summary>
        public virtual Product AdjustQuantity(Product model, double previousQuantity, StockUnit newQuantity, string remark = null)
        {
            StockTransactions.AdjustQuantity(model, previousQuantity, newQuantity.Quantity.GetValueOrDefault(), remark);      


            model.EntityHandler.MarkAsModified();
            model.Dynamic.Serialize();
            model.Quantity = newQuantity.Quantity.GetValueOrDefault();


            try
            {
                using (var dep = Container.Resolve<IGrasslandDataContext>(this.ContainerName))
                {
                    dep.ApplyChanges(model);
                    dep.Save();                   
                }
                return model;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Only records the cost change through StockTransactions; the product is neither changed
        /// nor saved here, and a null UnitValue is passed as 0.
        /// </summary>
        public virtual Product AdjustCost(Product model, decimal previousCost, StockUnit newCost, string remark = null)
        {
            StockTransactions.AdjustCost(model, previousCost, newCost.UnitValue.GetValueOrDefault(), remark);

            return model;
        }


        /// <summary>
        /// Loads the product by id, and nothing else happens when actualquantity.Quantity is null.
        /// In Product mode the counted quantity replaces the stored one. In Stock mode
        /// expectedquantity is wrapped in a StockUnit and passed with the count, and the model
        /// loaded here is returned.
        /// </summary>
        public virtual Product StockTake(
            int productId
            , double expectedquantity
            , StockUnit actualquantity
            , EntityLink docLink
            , string remark)
        {
            var model = this.GetItemById(productId);

            if (actualquantity.Quantity != null)
            {//process stock take
                if (this.quantityStoring == StockQuantityStoring.Product)
                {
                    model.Quantity = actualquantity.Quantity.GetValueOrDefault();
                    model = this.Submit(model);
                }
                else if(this.quantityStoring == StockQuantityStoring.Stock)
                {
                    Stocks.StockTake(model, new StockUnit() { Quantity = expectedquantity }, actualquantity, docLink, remark);
                    
                }
            }

            return model;
        }


        /// <summary>
        /// Only multi store mode refuses a sale or issue; a package asks for its items.
        /// </summary>
        public void CheckStock(List<StockUnit> units, bool sale = false)
        {
            // Example: a unit of 4 for a package holding (product 5, multiplier 2) and (product 6,
            // multiplier 3) is checked as 8 of product 5 and 12 of product 6.
            if (this.quantityStoring == StockQuantityStoring.Stock)
                Stocks.CheckStock(units.SelectMany(items), sale);
        }

        /// <summary>
        /// Each PackageItems entry gives a component product id in Item1 and a per-package
        /// multiplier in Item2. Nested packages recurse further, the store id is kept, and each
        /// product visited costs one GetItemById lookup. A null Quantity stays null through the
        /// multiplication.
        /// </summary>
        IEnumerable<StockUnit> items(StockUnit unit)
        {
            var model = this.GetItemById(unit.ProductId);
            return model.Type.HasFlag(ProductType.Package)
                ? model.PackageItems.SelectMany(x => items(new StockUnit { ProductId = x.Item1, Quantity = unit.Quantity * x.Item2, StoreId = unit.StoreId }))
                : new[] { unit };
        }

        /// <summary>
        /// In Product mode a null unit quantity adds 0, and the model returned by Submit is what
        /// the caller gets back.
        /// </summary>
        public virtual Product Purchase(Product model, StockUnit unit, EntityLink documentLink)
        {
            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity += unit.Quantity.GetValueOrDefault();
                model = this.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.Buy(model, unit, documentLink);
            }

            return model;
        }

        /// <summary>
        /// A package is never decremented itself. Each component is loaded and sold through this
        /// same method, with the quantity scaled by Item2 and the same store. The package model is
        /// returned as passed in. Example: selling 3 of a package that holds 2 of product 9 sells 6
        /// of product 9.
        /// </summary>
        public virtual Product Sales(Product  model, StockUnit unit, EntityLink documentLink)
        {
            //check product type is assembly or not
            if (model.Type.HasFlag(ProductType.Package))
            {
                //call sales action for every packages
                model.PackageItems.ForEach((x) =>
                {
                    var item = this.GetItemById(x.Item1);

                    //process stock
                    this
                        .Sales( item
                                , new StockUnit() { Quantity = unit.Quantity * x.Item2, StoreId = unit.StoreId }
                                , documentLink);
                });
                
            }
            else
            {            
                //update stock
                if (this.quantityStoring == StockQuantityStoring.Product)
                {
                    // No stock check is made on this path, so Quantity can go below zero.
                    model.Quantity -= unit.Quantity.GetValueOrDefault();
                    model = this.Submit(model);
                }
                else if (this.quantityStoring == StockQuantityStoring.Stock)
                {
                    Stocks.Sell(model, unit, documentLink);
                }
            }


            return model;
        }


        /// <summary>
        /// In Product mode the quantity is added back. In Stock mode the StockService call receives
        /// docLink before baseDoc, which is the reverse of this method's parameter order.
        /// </summary>
        public Product SalesReturn(
            int productId
            , StockUnit unit
            , EntityLink baseDoc
            , EntityLink docLink)
        {
            var model = this.GetItemById(productId);

            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity += unit.Quantity.GetValueOrDefault();

                model = this.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.SalesReturn(model, unit, docLink, baseDoc);
            }

            return model;
        }

        /// <summary>
        /// In Product mode this returns without doing anything; only Stock mode voids, by document
        /// link alone.
        /// </summary>
        public void VoidReturn( 
            EntityLink docLink)
        {
            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                return;
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.VoidReturn(docLink);               
            }
        }


        /// <summary>
        /// Same shape as SalesReturn, but without a base document.
        /// </summary>
        public Product MaterialReturn(
            int productId
            , StockUnit unit
            , EntityLink docLink)
        {
            var model = this.GetItemById(productId);

            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity += unit.Quantity.GetValueOrDefault();
                model = this.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.MaterialReturn(model, unit, docLink);
            }

            return model;
        }
               
        /// <summary>
        /// Loads by GetItem with the id as a string, while the sales-side methods use GetItemById.
        /// A receipt adds the quantity in Product mode.
        /// </summary>
        public Product StockReceive(int productId, StockUnit unit, EntityLink docLink)
        {
            var model = this.GetItem(productId.ToString());

            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity += unit.Quantity.GetValueOrDefault();
                model = this.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.StockReceive(model, unit, docLink);
            }

            return model;
        }

        /// <summary>
        /// An issue subtracts the quantity in Product mode, and again no stock check is made here.
        /// </summary>
        public Product StockIssue(int productId, StockUnit unit, EntityLink docLink)
        {
            var model = this.GetItem(productId.ToString());

            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity -= unit.Quantity.GetValueOrDefault();
                model = this.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.StockIssue(model, unit, docLink);
            }

            return model;
        }


        /// <summary>
        /// Same subtract-or-delegate pattern as StockIssue, routed to the material-issue call in
        /// Stock mode.
        /// </summary>
        public Product MaterialIssue(int materialId, StockUnit unit, EntityLink docLink)
        {
            var model = this.GetItem(materialId.ToString());

            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity -= unit.Quantity.GetValueOrDefault();
                model = this.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.MaterialIssue(model, unit, docLink);
            }

            return model;
        }

        /// <summary>
        /// Same pattern again, sent to the indirect material issue call in Stock mode.
        /// </summary>
        public Product IndirectMaterialIssue(int rawMaterialId, StockUnit unit, EntityLink docLink)
        {
            var model = this.GetItem(rawMaterialId.ToString());

            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity -= unit.Quantity.GetValueOrDefault();
                model = this.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.IndirectMaterialIssue(model, unit, docLink);
            }

            return model;
        }


        /// <summary>
        /// transferLineId is the same id that ProductStockTransferIn later uses to look up the
        /// stock in transfer. In Product mode the model is returned without being saved.
        /// </summary>
        public Product ProductStockTransferOut(int productId, StockUnit unit, int destinationStoreId, int transferLineId, EntityLink docLink)
        {
            var model = this.GetItem(productId.ToString());

            //update stock; in single store mode the one total stays as it is
            if(this.quantityStoring == StockQuantityStoring.Stock)
            {
				Stocks.StockTransferOut(model, unit, destinationStoreId, transferLineId, docLink);                
            }

			return model;
        }

		/// <summary>
		/// Only multi store mode moves stock in; in single store mode a transfer leaves the one
		/// total as it is.
		/// </summary>
		public void ProductStockTransferIn(int stockTransferLineId, EntityLink docLink)
		{
			//update stock
			if (this.quantityStoring == StockQuantityStoring.Stock)
			{
                // Each stock record in transfer for the line is moved in separately under the same
                // document link; an empty result moves nothing.
                var stocks = Stocks.GetInTransferStock(stockTransferLineId);

                stocks.ForEach(stock => {
                    Stocks.StockTransferIn(stock, docLink);
                });
                
			}
		}

        public void ProductStockDocumentCanceled(EntityLink docLink)
        {
        }



        /// <summary>
        /// Production output is handled as a receipt: it is added in Product mode and passed to
        /// StockReceive in Stock mode.
        /// </summary>
        public Product Produce(int productId, StockUnit unit, EntityLink docLink)
        {
            var model = this.GetItem(productId.ToString());

            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity += unit.Quantity.GetValueOrDefault();
                model = this.Submit(model);
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.StockReceive(model, unit, docLink);
            }

            return model;
        }



        /// <summary>
        /// In Product mode the unit quantity is added back and saved. In Stock mode the void uses
        /// only docLink, and productId and unit have no effect beyond loading the model.
        /// </summary>
        public void VoidReturnByProduct(
            int productId
            , StockUnit unit
            , EntityLink docLink)
		{
            var model = this.GetItem(productId.ToString());

            //update stock
            if (this.quantityStoring == StockQuantityStoring.Product)
            {
                model.Quantity += unit.Quantity.GetValueOrDefault();

                model = this.Submit(model);
                return;
            }
            else if (this.quantityStoring == StockQuantityStoring.Stock)
            {
                Stocks.VoidReturn(docLink);
            }
        }

        /// <summary>
        /// Delegates without checking quantityStoring, so the stock service is called in either
        /// mode.
        /// </summary>
        public void Unpack(Stock stock,  EntityLink docLink)
        {
            this.Stocks.Unpack(stock, docLink);
        }

	}
}
