/*
 * Records inventory movements as StockTransaction rows. Each public method copies a stock's
 * product, store, unit, unit cost and id into a new transaction of one fixed type, then hands it
 * to the inherited Submit. Outgoing movements (sales, issues, stocktake shortfalls, transfers out,
 * unpacking from) store a negated quantity and so a negative Cost. Incoming ones store the stock's
 * own quantity unchanged. Overloads taking a Product record adjustments and stocktakes without
 * stock, unit or cost details. Facts with no column of their own (selling price, previous quantity
 * or cost, expected quantity, serial lists) go into the Dynamic bag, which SubmitCore serializes
 * before delegating to the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarbeZo.Common;
using Grassland.Enterprise.Domain;
using Grassland.Domain;
using Grassland.Services;
using Grassland.Foundation;

namespace GarbeZo.Services
{
    /// <summary>
    /// Every method builds exactly one transaction per call, except StockTakeChecked, which builds
    /// one per stock in its list. All of them return void, so the created record is not handed back
    /// to the caller.
    /// </summary>
    public class StockTransactionService : GarbeZoService<StockTransaction>
    {
        public bool EnableSecondarySerial { get; set; }

        /// <summary>
        /// The values the entries keep in their dynamic bag (selling price, previous quantity or
        /// cost, serials) reach the stored Expansion only when serialized before the save.
        /// </summary>
        protected override void SubmitCore(IGrasslandDataContext entities, StockTransaction model)
        {
            model.Dynamic.Serialize();
            base.SubmitCore(entities, model);
        }

        #region Sells

        /// <summary>
        /// 销售出库
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="docLink"></param>
        /// <param name="quantity"></param>
        public void Sell(Stock stock, EntityLink docLink, double? quantity = null, string serial = null, string secondary = null)
        {
            // Outgoing sign rule: a quantity of 4 becomes -4, and an omitted quantity takes the
            // whole stock, so a stock of 3 yields -3. The value is negated without any range
            // check, so a negative argument ends up stored as a positive quantity.
            var q = quantity != null ? -quantity.Value : -stock.Quantity;
            // Cost follows the sign of q: a unit cost of 2.5 and q of -4 give Cost -10. The
            // (decimal) cast throws OverflowException if q is NaN, infinite or outside decimal's
            // range.
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.Sales,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)q,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = q,
                Link = docLink,
                StoreId = stock.StoreId,
                Serial = serial
            };
            // The selling price is copied from stock.UnitPrice rather than passed in. It lives
            // only in the Dynamic extension, so it is stored only through the serialization step
            // in SubmitCore.
            stransaction.Dynamic.Extension.SellingPrice = stock.UnitPrice;
            // A null or empty secondary leaves SecondarySerial as the new object holds it. Every
            // method in this class applies this same guard.
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            this.Submit(stransaction);
        }

        /// <summary>
        /// Same shape and sign rule as Sell, but typed StockIssue and with no selling price in the
        /// Dynamic bag.
        /// </summary>
        public void Issue(Stock stock, EntityLink docLink, double? quantity = null, string serial = null, string secondary = null)
        {
            var q = quantity != null ? -quantity.Value : -stock.Quantity;
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.StockIssue,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)q,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = q,
                Link = docLink,
                StoreId = stock.StoreId,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region
        /// <summary>
        /// Material issue matches Issue except for its MaterialIssue type, so it stores a negated
        /// quantity and a negative Cost the same way.
        /// </summary>
        public void MaterialIssue(Stock stock, EntityLink docLink, double? quantity = null, string serial = null, string secondary = null)
        {
            var q = quantity != null ? -quantity.Value : -stock.Quantity;
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.MaterialIssue,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)q,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = q,
                Link = docLink,
                StoreId = stock.StoreId,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }

        /// <summary>
        /// 领用出库
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="docLink"></param>
        /// <param name="quantity"></param>
        public void IndirectMaterialIssue(Stock stock, EntityLink docLink, double? quantity = null, string serial = null, string secondary = null)
        {
            // Indirect material issue uses the same negation rule; omitting quantity books the
            // entire stock out.
            var q = quantity != null ? -quantity.Value : -stock.Quantity;
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.IndirectMaterialIssue,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)q,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = q,
                Link = docLink,
                StoreId = stock.StoreId,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region StockTakeMissing
        /// <summary>
        /// Books a stocktake shortfall, with lessQuantity given as a positive missing amount and
        /// stored negated. For example, 2 missing at unit cost 5 gives Quantity -2 and Cost -10.
        /// Without lessQuantity, the whole stock quantity is written off.
        /// </summary>
        public void StockTakeMissing(Stock stock, EntityLink docLink, double? lessQuantity = null, string serial = null, string secondary = null)
        {
            var q = lessQuantity != null ? -lessQuantity.Value : -stock.Quantity;
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.StockTakeMissing,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)q,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = q,
                Link = docLink,
                StoreId = stock.StoreId,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region StockTakeExtra
        /// <summary>
        /// Records a stocktake surplus under the general StockTake type, taking the stock's own
        /// quantity as the extra amount. Unlike Buy it sets no Serial, but it does copy
        /// StockStateId.
        /// </summary>
        public void StockTakeExtra(Stock stock, EntityLink docLink, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.StockTake,
                Link = docLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StoreId = stock.StoreId,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        /// <summary>
        /// Purchase entry where stock.Quantity is the bought amount, so a stock of 10 at unit cost
        /// 3 records Quantity 10 and Cost 30. StockStateId is copied here, which none of the
        /// negating methods do.
        /// </summary>
        public void Buy(Stock stock, EntityLink docLink, string serial = null, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.Purchase,
                Link = docLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StoreId = stock.StoreId,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }

        #region Returns
        /// <summary>
        /// Return, VoidReturn and MaterialReturn set the same fields from the stock and differ only
        /// in TransactionType. None of them negates the quantity, so whatever sign stock.Quantity
        /// has is stored unchanged.
        /// </summary>
        public void Return(Stock stock, EntityLink docLink, string serial = null, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.Return,
                Link = docLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                StoreId = stock.StoreId,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region
        /// <summary>
        /// Same fields as Return but with the VoidReturn type; the quantity is stored as it stands
        /// on the stock, not reversed.
        /// </summary>
        public void VoidReturn(Stock stock, EntityLink docLink, string serial = null, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.VoidReturn,
                Link = docLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                StoreId = stock.StoreId,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region
        /// <summary>
        /// Returned material is booked with the stock's own quantity and its UnitCost times that
        /// quantity, like the other return types.
        /// </summary>
        public void MaterialReturn(Stock stock, EntityLink docLink, string serial = null, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.MaterialReturn,
                Link = docLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                StoreId = stock.StoreId,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region AdjustQuantity
        /// <summary>
        /// Product-level adjustment that sets no StockId, Unit, UnitCost or Cost. The row holds
        /// only the new quantity, plus the previous one in the Dynamic bag. Going from 10 to 7
        /// stores Quantity 7 and PreviousQuantity 10; the difference of -3 is not stored and has to
        /// be derived from the pair.
        /// </summary>
        public void AdjustQuantity(Product product, double previousQuantity, double newQuantity, string remark, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                ProductId = product.Id,
                Quantity = newQuantity,
                TransactionType = StockTransactionType.QuantityAdjustment,
                Remark = remark,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            // PreviousQuantity exists only in the dynamic extension, so the old value is kept in
            // this row's serialized bag and not in a column.
            stransaction.Dynamic.Extension.PreviousQuantity = previousQuantity;
            this.Submit(stransaction);
        }
        #endregion

        #region AdjustQuantity
        /// <summary>
        /// Stock-level adjustment that stores the absolute new quantity, not a delta. Previous 10,
        /// new 7 and unit cost 2 give Quantity 7, Cost 14 and PreviousQuantity 10. StoreId and Link
        /// are not set here.
        /// </summary>
        public void AdjustQuantity(Stock stock, double previousQuantity, double newQuantity, string remark, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.QuantityAdjustment,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)newQuantity,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = newQuantity,
                Remark = remark,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            stransaction.Dynamic.Extension.PreviousQuantity = previousQuantity;
            this.Submit(stransaction);
        }
        #endregion

        #region AdjustCost
        /// <summary>
        /// Cost change for a product as a whole: only the new unit cost goes into a column, and the
        /// old one goes into the Dynamic bag. Quantity, Cost, Unit and StockId are not set.
        /// </summary>
        public void AdjustCost(Product product, decimal previousCost, decimal newCost, string remark = null, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                ProductId = product.Id,
                UnitCost = newCost,
                TransactionType = StockTransactionType.CostAdjustment,
                Remark = remark,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            stransaction.Dynamic.Extension.PreviousCost = previousCost;
            this.Submit(stransaction);
        }
        #endregion

        #region AdjustCost
        /// <summary>
        /// Revalues the stock's full quantity at the new unit cost. For 5 units moving from 4 to 6,
        /// it stores UnitCost 6, Cost 30 and PreviousCost 4. The old total of 20 is not stored,
        /// only the old unit cost.
        /// </summary>
        public void AdjustCost(Stock stock, decimal previousCost, decimal newCost, string remark = null, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.CostAdjustment,
                ProductId = stock.ProductId,
                Cost = newCost * (decimal)stock.Quantity,
                UnitCost = newCost,
                Unit = stock.Unit,
                Quantity = stock.Quantity,
                Remark = remark,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            stransaction.Dynamic.Extension.PreviousCost = previousCost;
            this.Submit(stransaction);
        }
        #endregion

        #region Remove
        /// <summary>
        /// Delete transactions keep the stock's quantity and cost as they stand rather than
        /// negated, so the type marks the removal. No document link or store is recorded.
        /// </summary>
        public void Remove(Stock stock, string remark = null, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.Delete,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = stock.Quantity,
                Remark = remark,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region Add
        /// <summary>
        /// Incoming entry that takes a remark instead of a document link. Quantity and cost are
        /// copied from the stock as they stand, and StoreId is not set.
        /// </summary>
        public void Add(Stock stock, string remark, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.Incoming,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = stock.Quantity,
                Remark = remark,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region StockTakeChecked
        /// <summary>
        /// 盘点成功
        /// </summary>
        /// <param name="stocks"></param>
        /// <param name="remark"></param>
        /// <param name="secondary"></param>
        public void StockTakeChecked(List<Stock> stocks, string remark, string secondary = null)
        {
            // Each stock gets its own transaction and Submit call, so if one throws, the earlier
            // iterations' Submit calls have already run. An empty list submits nothing, and a null
            // list throws NullReferenceException at the loop.
            foreach (var stock in stocks)
            {
                // The single-stock StockTake overload writes this same StockTakeChecked type, but
                // this loop also copies StoreId and StockStateId.
                var stransaction = new StockTransaction()
                {
                    StockId = stock.Id,
                    TransactionType = StockTransactionType.StockTakeChecked,
                    ProductId = stock.ProductId,
                    Cost = stock.UnitCost * (decimal)stock.Quantity,
                    UnitCost = stock.UnitCost,
                    Unit = stock.Unit,
                    Quantity = stock.Quantity,
                    Remark = remark,
                    StoreId = stock.StoreId,
                    StockStateId = stock.StockStateId,
                };
                if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

                this.Submit(stransaction);
            }


        }
        #endregion

        #region StockTake
        /// <summary>
        /// Product stocktake stores the counted amount as Quantity and the book figure as
        /// ExpectedQuantity in the Dynamic bag. Expected 12 and counted 11 store 11 and 12, so a
        /// shortfall of 1 has to be computed from the two values.
        /// </summary>
        public void StockTake(Product product, double expectedquantity, double actualquantity, string remark, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                ProductId = product.Id,
                Quantity = actualquantity,
                TransactionType = StockTransactionType.StockTake,
                Remark = remark,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            stransaction.Dynamic.Extension.ExpectedQuantity = expectedquantity;
            this.Submit(stransaction);
        }
        #endregion

        #region StockTake
        /// <summary>
        /// Confirms one stock as counted, using the StockTakeChecked type that the list method
        /// above also writes. Quantity and cost are copied unchanged, without store or state.
        /// </summary>
        public void StockTake(Stock stock, string remark, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.StockTakeChecked,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = stock.Quantity,
                Remark = remark,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region StockReceive
        /// <summary>
        /// 采购入库
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="documentLink"></param>
        public void StockReceive(Stock stock, EntityLink documentLink, string serials = null, string secondary = null)
        {
            // Receipt of purchased goods can keep serials in two places: the caller's text in the
            // Serial column and, when the stock carries Serials, a list of their Serial values in
            // the Dynamic bag.
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.StockReceive,
                Link = documentLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StoreId = stock.StoreId,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                Serial = serials,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            // The null check lets stocks without serial records through with only the text column
            // filled; an empty collection still writes an empty list.
            if (stock.Serials != null)
            {
                // The list is stored under the key "Serials", which Produce and UnpackTo also use.
                stransaction.Dynamic.SetProperty("Serials", stock.Serials.Select(x => x.Serial).ToList());
            }
            this.Submit(stransaction);
        }
        #endregion

        #region Produce
        /// <summary>
        /// 生产入库
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="documentLink"></param>
        public void Produce(Stock stock, EntityLink documentLink, string serials = null, string secondary = null)
        {
            // Production receipt repeats StockReceive with the Produce type, including the
            // conditional serial list in the Dynamic bag.
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.Produce,
                Link = documentLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StoreId = stock.StoreId,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                Serial = serials,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            if (stock.Serials != null)
            {
                stransaction.Dynamic.SetProperty("Serials", stock.Serials.Select(x => x.Serial).ToList());
            }
            this.Submit(stransaction);
        }
        #endregion

        #region Transfer
        /// <summary>
        /// 调拨出库
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="docLink"></param>
        public void TransferOut(Stock stock, EntityLink docLink, double? transferQuantity = null, string serial = null, string secondary = null)
        {
            // Transfer out uses the same negation as Sell: moving 6 of a stock at unit cost 1.5
            // records Quantity -6 and Cost -9. Omitting transferQuantity moves the whole stock.
            var q = transferQuantity != null ? -transferQuantity.Value : -stock.Quantity;
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.StockTransferOut,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)q,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = q,
                Link = docLink,
                StoreId = stock.StoreId,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            this.Submit(stransaction);
        }

        /// <summary>
        /// Writes a StockInTransfer row whose Quantity is fixed at 0 while Cost is still UnitCost
        /// times stock.Quantity. A stock of 4 at unit cost 2.5 yields Quantity 0 and Cost 10.
        /// </summary>
        public void Transfer(Stock stock, EntityLink docLink, string serial = null, string secondary = null)
        {
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = 0,
                TransactionType = StockTransactionType.StockInTransfer,
                Link = docLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StoreId = stock.StoreId,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                Serial = serial,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }

        /// <summary>
        /// 入
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="documentLink"></param>
        public void TransferIn(Stock stock, EntityLink documentLink, string secondary = null)
        {
            // Serial is rebuilt by joining stock.Serials with Environment.NewLine, so three
            // serials become three lines and an empty collection becomes an empty string. There is
            // no null check, so stock.Serials must be set or Select throws ArgumentNullException.
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.StockTransferIn,
                Link = documentLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StoreId = stock.StoreId,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                Serial = string.Join(Environment.NewLine, stock.Serials.Select(x => x.Serial).ToArray())
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region WorkInProgress
        /// <summary>
        /// 在制品入仓
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="documentLink"></param>
        public void WorkInProgress(Stock stock, EntityLink documentLink, string secondary = null)
        {
            // Work-in-progress entry builds Serial the same way as TransferIn, so it has the same
            // requirement that stock.Serials is not null.
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.WorkInProgress,
                Link = documentLink,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StoreId = stock.StoreId,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                Serial = string.Join(Environment.NewLine, stock.Serials.Select(x => x.Serial).ToArray())
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region UnpackFrom
        /// <summary>
        /// 拆包出库
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="documentLink"></param>
        /// <param name="quantity"></param>
        public void UnpackFrom(Stock stock, EntityLink documentLink, double? quantity = null, string serial = null, string secondary = null)
        {
            // Unpacking out of a package uses the outgoing negation: a quantity of 1 from a stock
            // at unit cost 20 records Quantity -1 and Cost -20.
            var q = quantity != null ? -quantity.Value : -stock.Quantity;
            var stransaction = new StockTransaction()
            {
                StockId = stock.Id,
                TransactionType = StockTransactionType.UnpackFrom,
                ProductId = stock.ProductId,
                Cost = stock.UnitCost * (decimal)q,
                UnitCost = stock.UnitCost,
                Unit = stock.Unit,
                Quantity = q,
                StoreId = stock.StoreId,
                Serial = serial
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;

            this.Submit(stransaction);
        }
        #endregion

        #region Unpack
        /// <summary>
        /// 拆包入库
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="documentLink"></param>
        public void UnpackTo(Stock stock, EntityLink documentLink, string serials = null, string secondary = null)
        {
            // Unpacking into new stock stores a positive quantity and records serials the same two
            // ways as StockReceive.
            var stransaction = new StockTransaction()
            {
                ProductId = stock.ProductId,
                Quantity = stock.Quantity,
                TransactionType = StockTransactionType.UnpackTo,
                Unit = stock.Unit,
                UnitCost = stock.UnitCost,
                Cost = stock.UnitCost * (decimal)stock.Quantity,
                StoreId = stock.StoreId,
                StockStateId = stock.StockStateId,
                StockId = stock.Id,
                Serial = serials,
            };
            if (!string.IsNullOrEmpty(secondary)) stransaction.SecondarySerial = secondary;
            if (stock.Serials != null)
            {
                stransaction.Dynamic.SetProperty("Serials", stock.Serials.Select(x => x.Serial).ToList());
            }
            this.Submit(stransaction);
        }
        #endregion
    }
}
