/*
 * Keeps a product's Stock rows in step with business documents. Incoming movements add new rows:
 * purchase, receipt, production, sales and material returns, voided sales and stock-take surplus.
 * Outgoing movements take units off existing rows: sales, the three kinds of issue, transfers out
 * and stock-take shortage. Units are taken either by naming serials or first-in-first-out by each
 * row's Audit.CreatedDate. Each change is saved row by row through the base class's Submit and
 * Delete and, when the RecordStockTransaction setting is on, mirrored to StockTransactionService
 * with the document link and the quantity moved. CheckStock can vet a whole document beforehand,
 * because the posting methods can throw partway and do not undo rows they already submitted.
 * Transfers take two steps: StockTransferOut parks rows in the destination store as InTransfer
 * under a transfer line id, GetInTransferStock finds them, and StockTransferIn sets one back to
 * Normal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core.Objects;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Services;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using GarbeZo.Services;
using Grassland.Enterprise.Common;

namespace GarbeZo.Services
{
    /// <summary>
    /// A product's rows may be spread over stores and stock states. Most lookups filter on
    /// ProductId and, when the unit names one, on StoreId as well. Every FIFO path below orders
    /// rows by Audit.CreatedDate, oldest first.
    /// </summary>
    public class StockService : ServiceBase<Stock>
    {
        /// <summary>
        /// Ledger service that each movement is echoed to, but only while recordStockTransaction is
        /// true. StockOut and RemoveStock are the exceptions. The serial branches of SalesReturn
        /// and MaterialReturn, and all of VoidReturn, read back Sales and MaterialIssue entries
        /// from this ledger. Without such entries the two returns throw for each serial, and
        /// VoidReturn adds nothing.
        /// </summary>
        [Dependency]
        public StockTransactionService StockTransactions { get; set; }

        /// <summary>
        /// Read on every call for Serial.UnrestrictedCheckout, so a change to that flag takes
        /// effect at once. recordStockTransaction is different: the constructor reads it once,
        /// through its own parameter.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// <para>Record Stock Transaction</para>
        /// </summary>
        bool recordStockTransaction = false;

        /// <summary>
        /// Fixes recordStockTransaction from ERPConfiguration's Inventory.RecordStockTransaction
        /// for the lifetime of this instance. A later change to the setting is seen only by
        /// instances built after it.
        /// </summary>
        public StockService(IConfigurationManager configurationManager)
        {
            recordStockTransaction = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.RecordStockTransaction);
        }

        /// <summary>
        /// <para>Physically remove the item from Stock</para>
        /// </summary>
        public void StockOut(List<Stock> items)
        {
            // Each row is logged as removed before it is deleted, so the ledger gets the row as it
            // stood. This call is made whatever recordStockTransaction says.
            items.ForEach(item =>
            {
                StockTransactions.Remove(item);
                Delete(item);
            });
        }

        /// <summary>
        /// <para>Physically remove the item from Stock, and log for the reason</para>
        /// </summary>
        /// <param name="model"></param>
        /// <param name="remark"></param>
        public void RemoveStock(Stock model, string remark)
        {
            // Logs with the remark, then deletes, in the same order as StockOut and likewise
            // without checking recordStockTransaction.
            this.StockTransactions.Remove(model, remark: remark);
            this.Delete(model);
        }

        /// <summary>
        /// <para>Physically create a new Stock Item</para>
        /// </summary>
        /// <param name="model"></param>
        /// <param name="unit"></param>
        /// <param name="documentLink"></param>
        public void Buy(Product model, StockUnit unit, EntityLink documentLink)
        {
            //assume serial is unique in the system but not record them individually
            if (unit.Serials != null && unit.Serials.Any())
            {
                // Each serial gets its own row of quantity 1, costed at unit.UnitValue.
                // unit.Quantity is not read on this path, so three serials make three rows
                // whatever quantity the unit states.
                foreach (var serial in unit.Serials)
                {
                    Stock stock = new Stock()
                    {
                        ProductId = model.Id,
                        Unit = unit.Unit,
                        UnitCost = unit.UnitValue,
                        StoreId = unit.StoreId,
                        StockStateId = unit.StockStateId,
                        Link = documentLink,
                        Quantity = 1
                    };
                    stock.Serials = new List<StockSerial>();
                    var stockSerial = new StockSerial() { Serial = serial };
                    // IndexOf gives the serial's first position, so SecondardSerials is read as a
                    // list parallel to Serials. Example: Serials [A, B, C] with SecondardSerials
                    // [x, y] gives A x and B y, and C gets none because Count 2 is not greater
                    // than index 2. A serial listed twice gets the secondary serial of its first
                    // position both times.
                    var index = unit.Serials.IndexOf(serial);
                    string secondarySerial = null;
                    if (unit.SecondardSerials != null && unit.SecondardSerials.Count > index)
                    {
                        stockSerial.SecondarySerial = unit.SecondardSerials[index];
                        secondarySerial = unit.SecondardSerials[index];
                    }
                    stockSerial.Dynamic.Serialize();
                    stock.Serials.Add(stockSerial);
                    // Submit's returned row, not the local object, is what gets logged, here and
                    // in the other paths that create rows.
                    var savedStock = Submit(stock);

                    if (recordStockTransaction)
                    {
                        // secondarySerial stays null when SecondardSerials had no entry at this
                        // index.
                        StockTransactions.Buy(savedStock, documentLink, serial, secondarySerial);
                    }
                }
            }
            else
            {
                // Without serials, one row carries the whole quantity, and a null Quantity makes a
                // row of 0.
                Stock stock = new Stock()
                {
                    ProductId = model.Id,
                    Unit = unit.Unit,
                    UnitCost = unit.UnitValue,
                    Quantity = unit.Quantity.GetValueOrDefault(),
                    StoreId = unit.StoreId,
                    StockStateId = unit.StockStateId,
                    Link = documentLink
                };
                var savedStock = Submit(stock);

                if (recordStockTransaction)
                {
                    StockTransactions.Buy(savedStock, documentLink);
                }
            }
        }

        /// <summary>
        /// Three paths. Serials with restricted checkout remove exactly those serials. Serials with
        /// unrestricted checkout take one unit per serial, oldest row first. No serials take the
        /// quantity FIFO, after first checking the total.
        /// </summary>
        public void Sell(Product model, StockUnit unit, EntityLink documentLink)
        {
            // Without a StoreId on the unit the filter covers every store of the product, so units
            // can be taken from any store.
            string filter = $"it.ProductId = {model.Id}";
            if (unit.StoreId != null)
            {
                filter = $"it.ProductId = {model.Id} AND it.StoreId = {unit.StoreId.Value}";
            }

            // Serials is included because both serial paths below test each row's serial records.
            var list = GetCollection(filter, "Serials");

            if (unit.Serials != null && unit.Serials.Any())
            {
                // With unrestricted checkout off, each serial must be found on a loaded row. With
                // it on, control falls through to the next block, which does not look at which row
                // holds the serial.
                if (!ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Serial.UnrestrictedCheckout))
                {
                    foreach (var serial in unit.Serials)
                    {
                        // Takes the first row holding the serial. The list is not sorted here, so
                        // its own order decides when a serial sits on more than one row.
                        var stock = list.FirstOrDefault(x => x.Serials.Any(y => y.Serial == serial));
                        if (stock != null)
                        {
                            stock.UnitPrice = unit.UnitValue;
                            StockSerial stockSerial = null;
                            // The serial record came from the query behind GetCollection, so a new
                            // context first attaches it, then removes it. SaveChanges commits that
                            // deletion on its own, before the row's quantity is submitted.
                            using (var context = new EnterpriseContext())
                            {
                                stockSerial = stock.Serials.First(x => x.Serial == serial);
                                context.StockSerials.Attach(stockSerial);
                                context.StockSerials.Remove(stockSerial);
                                context.SaveChanges();
                            }

                            // The row loses one unit per serial. A row that reaches 0 is still
                            // submitted and then deleted.
                            stock.Quantity -= 1;
                            Submit(stock);
                            if (stock.Quantity == 0)
                            {
                                Delete(stock);
                            }

                            if (recordStockTransaction)
                            {
                                // The secondary serial is read from the record removed above,
                                // which is still held in memory.
                                StockTransactions.Sell(stock, documentLink, 1, serial, stockSerial.SecondarySerial);
                            }
                        }
                        else
                        {
                            // Serials earlier in the list have already been posted when this
                            // throws; CheckStock is meant to catch this case before posting.
                            throw new ApplicationException("Can not find Stock with particular serial: " + serial);
                        }
                    }

                    // Returning here skips both later blocks, so a serial sale never also takes
                    // quantity FIFO.
                    return;
                }
            }

            // Reached with serials only when unrestricted checkout is on. For each serial, one
            // unit is taken from the oldest row that still has any, whether or not that row holds
            // the serial. Example: rows of 2 and 5 and two serials. The first serial leaves the
            // first row at 1; the second empties it and it is deleted.
            if (unit.Serials != null && unit.Serials.Any())
            {
                foreach (var serial in unit.Serials)
                {
                    // The rows are sorted again for each serial. Quantities changed on the row
                    // objects in an earlier pass carry over, since the same objects are sorted.
                    var sortedList = list.OrderBy(x => x.Audit.CreatedDate).ToList();
                    foreach (var stock in sortedList)
                    {
                        stock.UnitPrice = unit.UnitValue;
                        // Rows already at 0 are deleted and passed over. When no row has stock
                        // left, the serial takes nothing and no error is raised.
                        if (stock.Quantity == 0)
                        {
                            Delete(stock);
                            continue;
                        }
                        else
                        {
                            stock.Quantity -= 1;
                            Submit(stock);
                            if (stock.Quantity == 0)
                            {
                                Delete(stock);
                            }

                            if (recordStockTransaction)
                            {
                                // The serial is logged without a secondary serial, since no serial
                                // record is looked up on this path. Both breaks end the inner loop
                                // after one unit.
                                StockTransactions.Sell(stock, documentLink, 1, serial);
                                break;
                            }
                            break;
                        }
                    }
                }

                return;
            }

            {
                // FIFO by creation date; remaining is the quantity still to take. Example: rows of 5 and
                // 8, selling 7, takes all 5 from the first row and 2 from the second, leaving 6.
                var sortedList = list.OrderBy(x => x.Audit.CreatedDate).ToList();
                // Default First-In-First-Out (FIFO)
                var remaining = unit.Quantity.GetValueOrDefault();
                decimal totalPrice = 0;
                // Refused before any row is saved or deleted when the rows hold too little.
                if (remaining > sortedList.Sum(x => x.Quantity))
                {
                    throw new ApplicationException($"Out of Stock: {model.Id}");
                }
                // Each touched row is submitted with its reduced quantity, then logged, then
                // deleted if empty.
                foreach (var stock in sortedList)
                {
                    if (remaining == 0)
                    {
                        break;
                    }

                    // Keeps the row's quantity from before this step, so the amount taken can be
                    // worked out once the row has changed.
                    double quantity = stock.Quantity;
                    // Either the whole row is taken, because remaining is at least its quantity,
                    // or just remaining is taken and the loop stops at the next check.
                    if (remaining >= quantity)
                    {
                        remaining -= quantity;
                        totalPrice += (decimal)stock.Quantity * stock.UnitCost.GetValueOrDefault();
                        stock.Quantity = 0;
                    }
                    else
                    {
                        stock.Quantity -= remaining;
                        totalPrice += (decimal)remaining * stock.UnitCost.GetValueOrDefault();
                        remaining = 0;
                    }
                    // Every row the sale touches gets the sale's unit value as its UnitPrice,
                    // whether it was emptied or only reduced.
                    stock.UnitPrice = unit.UnitValue;
                    Submit(stock);
                    // q is the amount taken from this row: the full old quantity if the row was
                    // emptied, otherwise old minus new. Example: a row of 8 left at 6 gives q = 2.
                    double q = stock.Quantity == 0 ? quantity : quantity - stock.Quantity;
                    if (recordStockTransaction)
                    {
                        StockTransactions.Sell(stock, documentLink, q);
                    }
                    // Deleted only after logging, so the ledger entry is written while the row
                    // still exists.
                    if (stock.Quantity == 0)
                    {
                        Delete(stock);
                    }
                }
            }
        }

        public void SalesReturn(Product model, StockUnit unit, EntityLink documentLink, EntityLink baseDocument = null)
        {
            // Only ProductId filters here, so the cost fallback can come from another store's
            // rows. Serials are not included, because the list only supplies that cost.
            string filter = $"it.ProductId = {model.Id}";
            var list = GetCollection(filter);
            // As in Buy, an empty serial list is taken as no serials: the quantity goes into one row.
            if (unit.Serials != null && unit.Serials.Any())
            {
                // Each serial gets a new row of quantity 1 in unit.StoreId. unit.UnitValue is not
                // used; the cost comes from the ledger.
                foreach (var serial in unit.Serials)
                {
                    Stock stock = new Stock()
                    {
                        ProductId = model.Id,
                        Unit = unit.Unit,
                        StoreId = unit.StoreId,
                        StockStateId = unit.StockStateId,
                        Link = documentLink,
                        Quantity = 1
                    };

                    StockTransaction tran = null;
                    using (var context = new EnterpriseContext())
                    {
                        // The most recent Sales entry for the serial supplies the cost and the
                        // secondary serial.
                        tran = context.StockTransactions.Where(transaction => transaction.Serial == serial &&
                            transaction.TransactionType == StockTransactionType.Sales).OrderByDescending(x => x.Audit.CreatedDate).FirstOrDefault();
                    }

                    // When no entry is found, this throws before the current serial's row is
                    // submitted, but rows for earlier serials are already saved.
                    if (tran != null)
                    {
                        // The row's UnitCost is the sale entry's Cost with its sign reversed.
                        stock.UnitCost = -tran.Cost;
                    }
                    else
                    {
                        throw new ApplicationException("Serial Key Not Found during Sales Return. " + serial);
                    }
                    stock.Serials = new List<StockSerial>();
                    StockSerial stockSerial = new StockSerial() { Serial = serial, SecondarySerial = tran.SecondarySerial };
                    stock.Serials.Add(stockSerial);
                    Stock savedStock = Submit(stock);

                    if (recordStockTransaction)
                    {
                        StockTransactions.Return(savedStock, documentLink, serial, stockSerial.SecondarySerial);
                    }
                }
            }
            else
            {
                // Without serials, the cost comes from the oldest row returned for the product in
                // any store. Failing that, getUnitCost supplies it, and if that also finds nothing
                // the cost is null.
                Stock originalStock = list.OrderBy(x => x.Audit.CreatedDate).FirstOrDefault();
                decimal? cost = 0;
                if (originalStock != null && originalStock.UnitCost != null)
                {
                    cost = originalStock.UnitCost.Value;
                }
                else
                {
                    // getUnitCost can return null, which leaves the new row without a cost.
                    cost = getUnitCost(model.Id);
                }

                Stock stock = new Stock()
                {
                    ProductId = model.Id,
                    Unit = unit.Unit,
                    StoreId = unit.StoreId,
                    StockStateId = unit.StockStateId,
                    Link = documentLink,
                    Quantity = unit.Quantity.GetValueOrDefault()
                };
                stock.UnitCost = cost;
                var savedStock = Submit(stock);

                if (recordStockTransaction)
                {
                    // Logged without a serial, unlike the serial branch.
                    StockTransactions.Return(savedStock, documentLink);
                }
            }
        }

        public void VoidReturn(EntityLink docLink)
        {
            List<StockTransaction> tranList = null;
            // Collects each Sales ledger entry whose link matches docLink on LinkedId, Name and
            // TypeName. When there are none, nothing is created.
            using (EnterpriseContext context = new EnterpriseContext())
            {
                tranList = context.StockTransactions
                    .Where(transaction => transaction.Link.LinkedId == docLink.LinkedId
                        && transaction.Link.Name == docLink.Name && transaction.Link.TypeName == docLink.TypeName
                        && transaction.TransactionType == StockTransactionType.Sales)
                    .ToList();
            }

            // Each sale entry becomes one new row that copies its product, unit, store, state,
            // cost and link. The row's quantity is the entry's quantity negated, with a null
            // quantity counting as 0.
            tranList.ForEach(tran =>
            {
                Stock newstock = new Stock()
                {
                    ProductId = tran.ProductId,
                    Unit = tran.Unit,
                    StoreId = tran.StoreId,
                    StockStateId = tran.StockStateId,
                    UnitCost = tran.UnitCost,
                    Link = tran.Link,
                    Quantity = -(tran.Quantity.GetValueOrDefault()),
                };
                // Every row gets one serial record holding the entry's Serial. The secondary
                // serial is set only when the entry has a non-empty one.
                newstock.Serials = new List<StockSerial>();
                var stockSerial = new StockSerial { Serial = tran.Serial };
                if (!string.IsNullOrEmpty(tran.SecondarySerial))
                {
                    stockSerial.SecondarySerial = tran.SecondarySerial;
                }
                newstock.Serials.Add(stockSerial);
                var savedStock = Submit(newstock);

                if (recordStockTransaction)
                {
                    // Logged under the entry's own link, which matches docLink on the three fields
                    // compared above.
                    StockTransactions.VoidReturn(savedStock, tran.Link, tran.Serial, stockSerial.SecondarySerial);
                }
            });
        }

        /// <summary>
        /// Follows SalesReturn's shape. A serial's cost comes from its latest MaterialIssue entry,
        /// and no secondary serial is copied. The serial path logs through Return; the quantity
        /// path logs through MaterialReturn.
        /// </summary>
        public void MaterialReturn(Product model, StockUnit unit, EntityLink documentLink)
        {
            string filter = $"it.ProductId = {model.Id}";
            var list = GetCollection(filter);
            if (unit.Serials != null && unit.Serials.Any())
            {
                foreach (var serial in unit.Serials)
                {
                    Stock stock = new Stock()
                    {
                        ProductId = model.Id,
                        Unit = unit.Unit,
                        StoreId = unit.StoreId,
                        StockStateId = unit.StockStateId,
                        Link = documentLink,
                        Quantity = 1
                    };

                    StockTransaction tran = null;
                    using (var context = new EnterpriseContext())
                    {
                        // Takes the latest MaterialIssue entry for the serial by creation date,
                        // with no product filter. Its Cost, with the sign reversed, becomes the
                        // row's cost.
                        tran = context.StockTransactions
                            .Where(transaction => transaction.Serial == serial &&
                                transaction.TransactionType == StockTransactionType.MaterialIssue)
                            .OrderByDescending(x => x.Audit.CreatedDate).FirstOrDefault();
                    }

                    if (tran != null)
                    {
                        stock.UnitCost = -(tran.Cost);
                    }
                    else
                    {
                        // Thrown before this serial's row is saved; rows for earlier serials stay.
                        throw new ApplicationException("Serial Key Not Found during Sales Return. " + serial);
                    }
                    stock.Serials = new List<StockSerial>();
                    stock.Serials.Add(new StockSerial { Serial = serial });
                    var savedStock = Submit(stock);

                    if (recordStockTransaction)
                    {
                        StockTransactions.Return(savedStock, documentLink, serial);
                    }
                }
            }
            else
            {
                // The cost fallback works as in SalesReturn: the oldest row's UnitCost, then
                // getUnitCost, otherwise null.
                Stock originalStock = list.OrderBy(x => x.Audit.CreatedDate).FirstOrDefault();
                decimal? cost = 0;
                if (originalStock != null && originalStock.UnitCost != null)
                {
                    cost = originalStock.UnitCost.Value;
                }
                else
                {
                    cost = getUnitCost(model.Id);
                }

                Stock stock = new Stock()
                {
                    ProductId = model.Id,
                    Unit = unit.Unit,
                    StoreId = unit.StoreId,
                    StockStateId = unit.StockStateId,
                    Link = documentLink,
                    Quantity = unit.Quantity.GetValueOrDefault()
                };
                stock.UnitCost = cost;
                var savedStock = Submit(stock);

                if (recordStockTransaction)
                {
                    StockTransactions.MaterialReturn(savedStock, documentLink);
                }
            }
        }

        /// <summary>
        /// Looks only at the product's rows whose Audit.Deleted flag is set. Returns the UnitCost
        /// of the most recently created one, or null when there is none. It opens its own
        /// EnterpriseContext instead of going through GetCollection.
        /// </summary>
        private decimal? getUnitCost(int productId)
        {
            Stock result;
            using (EnterpriseContext context = new EnterpriseContext())
            {
                // Take(1) runs before SingleOrDefault, so several matching rows do not make
                // SingleOrDefault throw.
                result = context.Stocks.Where(stock => stock.ProductId == productId && stock.Audit.Deleted)
                    .OrderByDescending(stock => stock.Audit.CreatedDate)
                   .Take(1).SingleOrDefault();
                if (result != null)
                {
                    return result.UnitCost;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds rows exactly as Buy does but without secondary serials, and logs them as
        /// StockReceive.
        /// </summary>
        public void StockReceive(Product model, StockUnit unit, EntityLink documentLink)
        {
            // As in Buy, an empty serial list is taken as no serials: the quantity goes into one row.
            if (unit.Serials != null && unit.Serials.Any())
            {
                // Each serial gets a row of quantity 1 at unit.UnitValue; unit.Quantity is not
                // read here.
                foreach (var serial in unit.Serials)
                {
                    Stock stock = new Stock()
                    {
                        ProductId = model.Id,
                        Unit = unit.Unit,
                        UnitCost = unit.UnitValue,
                        StoreId = unit.StoreId,
                        StockStateId = unit.StockStateId,
                        Link = documentLink,
                        Quantity = 1
                    };
                    stock.Serials = new List<StockSerial>();
                    stock.Serials.Add(new StockSerial { Serial = serial });
                    var savedStock = Submit(stock);

                    if (recordStockTransaction)
                    {
                        StockTransactions.StockReceive(savedStock, documentLink, serial);
                    }
                }
            }
            else
            {
                Stock stock = new Stock()
                {
                    ProductId = model.Id,
                    Unit = unit.Unit,
                    UnitCost = unit.UnitValue,
                    Quantity = unit.Quantity.GetValueOrDefault(),
                    StoreId = unit.StoreId,
                    StockStateId = unit.StockStateId,
                    Link = documentLink
                };
                var savedStock = Submit(stock);

                if (recordStockTransaction)
                {
                    StockTransactions.StockReceive(savedStock, documentLink);
                }
            }
        }

        public void Produce(Product model, StockUnit unit, EntityLink documentLink)
        {
            // Works like StockReceive. An empty serial list is taken as no serials.
            if (unit.Serials != null && unit.Serials.Any())
            {
                foreach (var serial in unit.Serials)
                {
                    Stock stock = new Stock()
                    {
                        ProductId = model.Id,
                        Unit = unit.Unit,
                        UnitCost = unit.UnitValue,
                        StoreId = unit.StoreId,
                        StockStateId = unit.StockStateId,
                        Link = documentLink,
                        Quantity = 1
                    };
                    stock.Serials = new List<StockSerial>();
                    stock.Serials.Add(new StockSerial { Serial = serial });
                    var savedStock = Submit(stock);

                    if (recordStockTransaction)
                    {
                        // Logged as Produce with the serial. The quantity path below logs without
                        // one.
                        StockTransactions.Produce(savedStock, documentLink, serial);
                    }
                }
            }
            else
            {
                Stock stock = new Stock()
                {
                    ProductId = model.Id,
                    Unit = unit.Unit,
                    UnitCost = unit.UnitValue,
                    Quantity = unit.Quantity.GetValueOrDefault(),
                    StoreId = unit.StoreId,
                    StockStateId = unit.StockStateId,
                    Link = documentLink
                };
                var savedStock = Submit(stock);

                if (recordStockTransaction)
                {
                    StockTransactions.Produce(savedStock, documentLink);
                }
            }
        }

        /// <summary>
        /// Takes stock out like Sell's restricted serial path and its FIFO path, but does not touch
        /// UnitPrice. Serials must always be found, since there is no unrestricted-checkout bypass.
        /// Every movement is logged as Issue.
        /// </summary>
        public void StockIssue(Product model, StockUnit unit, EntityLink docLink)
        {
            string filter = $"it.ProductId = {model.Id}";
            if (unit.StoreId != null)
            {
                filter = $"it.ProductId = {model.Id} AND it.StoreId = {unit.StoreId.Value}";
            }

            var list = GetCollection(filter, "Serials");

            if (unit.Serials != null && unit.Serials.Any())
            {
                foreach (var serial in unit.Serials)
                {
                    // The first loaded row that holds the serial is used. A serial missing from
                    // every row throws further down, after earlier serials were already posted.
                    var stock = list.FirstOrDefault(x => x.Serials.Any(y => y.Serial == serial));

                    if (stock != null)
                    {
                        StockSerial stockSerial = null;
                        // Removes the serial record the same way Sell does: attach it to a new
                        // context, remove it and save, before the row's quantity is cut.
                        using (var context = new EnterpriseContext())
                        {
                            stockSerial = stock.Serials.First(x => x.Serial == serial);
                            context.StockSerials.Attach(stockSerial);
                            context.StockSerials.Remove(stockSerial);
                            context.SaveChanges();
                        }

                        stock.Quantity -= 1;
                        Submit(stock);
                        if (stock.Quantity == 0)
                        {
                            Delete(stock);
                        }

                        if (recordStockTransaction)
                        {
                            StockTransactions.Issue(stock, docLink, 1, serial, stockSerial.SecondarySerial);
                        }
                    }
                    else
                    {
                        throw new ApplicationException("Can not find Stock with particular serial: " + serial);
                    }
                }
            }
            else
            {
                var sortedList = list.OrderBy(x => x.Audit.CreatedDate).ToList();
                // Default First-In-First-Out (FIFO)
                var remaining = unit.Quantity.GetValueOrDefault();
                decimal totalPrice = 0;
                // Refused before any row is saved or deleted when the rows hold too little.
                if (remaining > sortedList.Sum(x => x.Quantity))
                {
                    throw new ApplicationException($"Out of Stock: {model.Id}");
                }
                foreach (var stock in sortedList)
                {
                    if (remaining == 0)
                    {
                        break;
                    }

                    double quantity = stock.Quantity;
                    if (remaining >= quantity)
                    {
                        remaining -= quantity;
                        totalPrice += (decimal)stock.Quantity * stock.UnitCost.GetValueOrDefault();
                        stock.Quantity = 0;
                    }
                    else
                    {
                        stock.Quantity -= remaining;
                        totalPrice += (decimal)remaining * stock.UnitCost.GetValueOrDefault();
                        remaining = 0;
                    }
                    Submit(stock);
                    // q is the amount taken from this row, worked out as in Sell.
                    double q = stock.Quantity == 0 ? quantity : quantity - stock.Quantity;
                    if (recordStockTransaction)
                    {
                        StockTransactions.Issue(stock, docLink, q);
                    }
                    if (stock.Quantity == 0)
                    {
                        Delete(stock);
                    }
                }
            }
        }

        /// <summary>
        /// Same as StockIssue except that every movement is logged through MaterialIssue.
        /// MaterialReturn later looks up the MaterialIssue entries by serial.
        /// </summary>
        public void MaterialIssue(Product model, StockUnit unit, EntityLink docLink)
        {
            string filter = $"it.ProductId = {model.Id}";
            if (unit.StoreId != null)
            {
                filter = $"it.ProductId = {model.Id} AND it.StoreId = {unit.StoreId.Value}";
            }

            var list = GetCollection(filter, "Serials");

            if (unit.Serials != null && unit.Serials.Any())
            {
                foreach (var serial in unit.Serials)
                {
                    var stock = list.FirstOrDefault(x => x.Serials.Any(y => y.Serial == serial));

                    if (stock != null)
                    {
                        StockSerial stockSerial = null;
                        using (var context = new EnterpriseContext())
                        {
                            stockSerial = stock.Serials.First(x => x.Serial == serial);
                            context.StockSerials.Attach(stockSerial);
                            context.StockSerials.Remove(stockSerial);
                            context.SaveChanges();
                        }

                        stock.Quantity -= 1;
                        Submit(stock);
                        if (stock.Quantity == 0)
                        {
                            Delete(stock);
                        }

                        if (recordStockTransaction)
                        {
                            // Passes the removed record's secondary serial; MaterialReturn does
                            // not copy it back when the serial returns.
                            StockTransactions.MaterialIssue(stock, docLink, 1, serial, stockSerial.SecondarySerial);
                        }
                    }
                    else
                    {
                        throw new ApplicationException("Can not find Stock with particular serial: " + serial);
                    }
                }
            }
            else
            {
                var sortedList = list.OrderBy(x => x.Audit.CreatedDate).ToList();
                // Default First-In-First-Out (FIFO)
                var remaining = unit.Quantity.GetValueOrDefault();
                decimal totalPrice = 0;
                // Refused before any row is saved or deleted when the rows hold too little.
                if (remaining > sortedList.Sum(x => x.Quantity))
                {
                    throw new ApplicationException($"Out of Stock: {model.Id}");
                }
                foreach (var stock in sortedList)
                {
                    if (remaining == 0)
                    {
                        break;
                    }

                    double quantity = stock.Quantity;
                    if (remaining >= quantity)
                    {
                        remaining -= quantity;
                        totalPrice += (decimal)stock.Quantity * stock.UnitCost.GetValueOrDefault();
                        stock.Quantity = 0;
                    }
                    else
                    {
                        stock.Quantity -= remaining;
                        totalPrice += (decimal)remaining * stock.UnitCost.GetValueOrDefault();
                        remaining = 0;
                    }
                    Submit(stock);
                    double q = stock.Quantity == 0 ? quantity : quantity - stock.Quantity;
                    if (recordStockTransaction)
                    {
                        StockTransactions.MaterialIssue(stock, docLink, q);
                    }
                    if (stock.Quantity == 0)
                    {
                        Delete(stock);
                    }
                }
            }
        }

        /// <summary>
        /// Same as StockIssue except that every movement is logged through IndirectMaterialIssue.
        /// </summary>
        public void IndirectMaterialIssue(Product model, StockUnit unit, EntityLink docLink)
        {
            string filter = $"it.ProductId = {model.Id}";
            if (unit.StoreId != null)
            {
                filter = $"it.ProductId = {model.Id} AND it.StoreId = {unit.StoreId.Value}";
            }

            var list = GetCollection(filter, "Serials");

            if (unit.Serials != null && unit.Serials.Any())
            {
                foreach (var serial in unit.Serials)
                {
                    var stock = list.FirstOrDefault(x => x.Serials.Any(y => y.Serial == serial));

                    if (stock != null)
                    {
                        StockSerial stockSerial = null;
                        using (var context = new EnterpriseContext())
                        {
                            stockSerial = stock.Serials.First(x => x.Serial == serial);
                            context.StockSerials.Attach(stockSerial);
                            context.StockSerials.Remove(stockSerial);
                            context.SaveChanges();
                        }

                        stock.Quantity -= 1;
                        Submit(stock);
                        if (stock.Quantity == 0)
                        {
                            Delete(stock);
                        }

                        if (recordStockTransaction)
                        {
                            StockTransactions.IndirectMaterialIssue(stock, docLink, 1, serial, stockSerial.SecondarySerial);
                        }
                    }
                    else
                    {
                        throw new ApplicationException("Can not find Stock with particular serial: " + serial);
                    }
                }
            }
            else
            {
                var sortedList = list.OrderBy(x => x.Audit.CreatedDate).ToList();
                // Default First-In-First-Out (FIFO)
                var remaining = unit.Quantity.GetValueOrDefault();
                decimal totalPrice = 0;
                // Refused before any row is saved or deleted when the rows hold too little.
                if (remaining > sortedList.Sum(x => x.Quantity))
                {
                    throw new ApplicationException($"Out of Stock: {model.Id}");
                }
                foreach (var stock in sortedList)
                {
                    if (remaining == 0)
                    {
                        break;
                    }

                    double quantity = stock.Quantity;
                    if (remaining >= quantity)
                    {
                        remaining -= quantity;
                        totalPrice += (decimal)stock.Quantity * stock.UnitCost.GetValueOrDefault();
                        stock.Quantity = 0;
                    }
                    else
                    {
                        stock.Quantity -= remaining;
                        totalPrice += (decimal)remaining * stock.UnitCost.GetValueOrDefault();
                        remaining = 0;
                    }
                    Submit(stock);
                    double q = stock.Quantity == 0 ? quantity : quantity - stock.Quantity;
                    if (recordStockTransaction)
                    {
                        StockTransactions.IndirectMaterialIssue(stock, docLink, q);
                    }
                    if (stock.Quantity == 0)
                    {
                        Delete(stock);
                    }
                }
            }
        }

        /// <summary>
        /// Refuses a whole document before any of its lines is posted: its lines without serials
        /// are added up per product and store and weighed against the rows, as each line is; each
        /// serial of the others must be on that product's rows in that store as often as the document
        /// names it, as the posting finds it (a sale with unrestricted checkout takes serials the rows do not hold).
        /// </summary>
        public void CheckStock(IEnumerable<StockUnit> units, bool sale = false)
        {
            // rows runs a parameterized query for the product and, when a store is given, for that
            // store; a null store covers every store, as in the posting methods. includes names
            // the navigations to load.
            IEnumerable<Stock> rows(int product, int? store, params string[] includes) => store == null
                ? getQueryCollection("it.ProductId = @product", includes, null, null, new ObjectParameter("product", product))
                : getQueryCollection("it.ProductId = @product AND it.StoreId = @store", includes, null, null, new ObjectParameter("product", product), new ObjectParameter("store", store.Value));
            // Lines without serials are grouped per product and store, so several lines drawing on
            // the same rows are weighed together. Example: lines of 3 and 4 against rows holding 6
            // in total fail, though each line alone would pass.
            foreach (var line in units.Where(x => x.Serials == null || !x.Serials.Any()).GroupBy(x => new { x.ProductId, x.StoreId }))
            {
                if (line.Sum(x => x.Quantity.GetValueOrDefault()) > rows(line.Key.ProductId, line.Key.StoreId).Sum(x => x.Quantity))
                {
                    throw new ApplicationException($"Out of Stock: {line.Key.ProductId}");
                }
            }

            // A sale under unrestricted checkout skips the serial check entirely, since Sell then
            // takes units whatever serial they hold.
            if (sale && ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Serial.UnrestrictedCheckout))
            {
                return;
            }
            foreach (var line in units.Where(x => x.Serials != null && x.Serials.Any()).GroupBy(x => new { x.ProductId, x.StoreId }))
            {
                var list = rows(line.Key.ProductId, line.Key.StoreId, "Serials");
                // Each distinct serial is counted in the document and among the row serial
                // records. The first one named more often than it is held throws. Example: serial
                // S on two lines but held by one record fails, while S named once passes.
                var serial = line.SelectMany(x => x.Serials).GroupBy(s => s).FirstOrDefault(s => s.Count() > list.Sum(x => x.Serials.Count(y => y.Serial == s.Key)));
                if (serial != null)
                {
                    throw new ApplicationException("Can not find Stock with particular serial: " + serial.Key);
                }
            }
        }

        public void StockTransferOut(Product model, StockUnit unit, int destinationStoreId, int transferLineId, EntityLink docLink)
        {
            string filter = $"it.ProductId = {model.Id}";
            if (unit.StoreId != null)
            {
                filter = $"it.ProductId = {model.Id} AND it.StoreId = {unit.StoreId.Value}";
            }

            var list = GetCollection(filter, "Serials");

            // Each serial moves as one unit. It is taken off its source row as in StockIssue. Then
            // a new InTransfer row of 1 is made in the destination store, carrying the serial and
            // the source row's UnitCost.
            if (unit.Serials != null && unit.Serials.Any())
            {
                foreach (var serial in unit.Serials)
                {
                    var stock = list.FirstOrDefault(x => x.Serials.Any(y => y.Serial == serial));

                    if (stock != null)
                    {
                        StockSerial stockSerial = null;
                        using (var context = new EnterpriseContext())
                        {
                            stockSerial = stock.Serials.First(x => x.Serial == serial);
                            context.StockSerials.Attach(stockSerial);
                            context.StockSerials.Remove(stockSerial);
                            context.SaveChanges();
                        }

                        stock.Quantity -= 1;
                        var savedStock = Submit(stock);
                        // Deletion uses the object Submit returned.
                        if (savedStock.Quantity == 0)
                        {
                            Delete(savedStock);
                        }

                        if (recordStockTransaction)
                        {
                            // Logged against the source row with both serials, after that row may
                            // already have been deleted.
                            StockTransactions.TransferOut(stock, docLink, 1, serial, stockSerial.SecondarySerial);
                        }
                    }
                    else
                    {
                        throw new ApplicationException("Can not find Stock with particular serial: " + serial);
                    }

                    // Transfer In
                    Stock newStock = new Stock()
                    {
                        ProductId = model.Id,
                        Unit = unit.Unit,
                        UnitCost = stock.UnitCost,
                        Quantity = 1,
                        StoreId = destinationStoreId,
                        StockStateId = unit.StockStateId,
                        Link = docLink,
                        Status = StockStatus.InTransfer,
                        StockTransferLineId = transferLineId,
                        Serials = new List<StockSerial> { new StockSerial { Serial = serial } }
                    };
                    stock.Dynamic.Extension.StockTransferLineId = transferLineId;
                    // GetInTransferStock later finds this row by its InTransfer status and
                    // StockTransferLineId.
                    var stock2 = Submit(newStock);
                    if (recordStockTransaction)
                    {
                        StockTransactions.Transfer(stock2, docLink, serial);
                    }
                }
            }
            else
            {
                // The quantity is taken FIFO exactly as in StockIssue, but here totalPrice is used
                // afterwards to cost the destination row.
                var sortedList = list.OrderBy(x => x.Audit.CreatedDate).ToList();
                // Default First-In-First-Out (FIFO)
                var remaining = unit.Quantity.GetValueOrDefault();
                decimal totalPrice = 0;
                // Refused before any row is saved or deleted when the rows hold too little.
                if (remaining > sortedList.Sum(x => x.Quantity))
                {
                    throw new ApplicationException($"Out of Stock: {model.Id}");
                }
                foreach (var stock in sortedList)
                {
                    if (remaining == 0)
                    {
                        break;
                    }

                    double quantity = stock.Quantity;
                    if (remaining >= quantity)
                    {
                        remaining -= quantity;
                        // totalPrice adds up the cost of every unit taken, at each row's own
                        // UnitCost, with a null cost counting as 0.
                        totalPrice += (decimal)stock.Quantity * stock.UnitCost.GetValueOrDefault();
                        stock.Quantity = 0;
                    }
                    else
                    {
                        stock.Quantity -= remaining;
                        totalPrice += (decimal)remaining * stock.UnitCost.GetValueOrDefault();
                        remaining = 0;
                    }
                    Submit(stock);
                    double q = stock.Quantity == 0 ? quantity : quantity - stock.Quantity;
                    if (recordStockTransaction)
                    {
                        StockTransactions.TransferOut(stock, docLink, q);
                    }
                    if (stock.Quantity == 0)
                    {
                        Delete(stock);
                    }
                }

                // Transfer In
                Stock newStock = new Stock()
                {
                    ProductId = model.Id,
                    Unit = unit.Unit,
                    UnitCost = totalPrice / (decimal)(unit.Quantity.GetValueOrDefault()),
                    Quantity = unit.Quantity.GetValueOrDefault(),
                    StoreId = destinationStoreId,
                    StockStateId = unit.StockStateId,
                    Link = docLink,
                    Status = StockStatus.InTransfer,
                    StockTransferLineId = transferLineId
                };
                // The destination row built above gets the whole quantity at the average cost of
                // what was taken. Example: 4 units taken at 10 and 2 at 16 give a totalPrice of
                // 72, so UnitCost is 72 / 6 = 12.
                newStock.Dynamic.Extension.StockTransferLineId = transferLineId;
                var savedStock = Submit(newStock);
                if (recordStockTransaction)
                {
                    StockTransactions.Transfer(savedStock, docLink);
                }
            }
        }

        public void StockTake(Product model, StockUnit expected, StockUnit actual, EntityLink documentLink, string remark)
        {
            // A stock take confirmed from the screen or the web route has no document.
            documentLink = documentLink ?? new EntityLink();
            List<Stock> stockList;
            #region "Query"
            // Nothing is done when both counts are zero or null.
            if (expected.Quantity.GetValueOrDefault() == 0 && actual.Quantity.GetValueOrDefault() == 0)
            {
                return;
            }

            string filter = $"it.ProductId = {model.Id}";
            // Filters on actual's store; without one, rows from every store are compared.
            if (actual.StoreId != null)
            {
                filter = $"it.ProductId = {model.Id} AND it.StoreId = {actual.StoreId}";
            }

            var list = GetCollection(filter, "Serials");
            // Sorted oldest first so that the missing branch takes units FIFO.
            stockList = list.OrderBy(x => x.Audit.CreatedDate).ToList();
            // 1. stock is confirmed
            if (actual.Serials != null && actual.Serials.Any())
            {
                // The rows are narrowed to those holding one of the listed serials. An empty list, as
                // elsewhere, is taken as no serials.
                stockList = stockList.Where(x => x.Serials.Any(y => actual.Serials.Contains(y.Serial))).ToList();
            }

            // 2. >= 0 && Checked with StockVerification
            if (expected.Quantity == actual.Quantity && recordStockTransaction &&
                actual.Quantity != null && actual.Quantity != 0)
            {
                // When the counts agree, are non-zero and recording is on, the rows are only
                // marked as checked in the ledger. No quantity changes.
                StockTransactions.StockTakeChecked(stockList, remark);
                return;
            }
            #endregion

            // it is expected minus actual, with nulls as 0. Example: expected 10 and actual 7 give
            // 3 missing; expected 5 and actual 8 give -3, that is 3 extra.
            var it = expected.Quantity.GetValueOrDefault() - actual.Quantity.GetValueOrDefault();
            // 3. Sign of expected > current: Missing, Decrease Stock
            if (it > 0)
            {
                // The missing unit carries actual's serials. When there are some, stockTakeMissing
                // zeroes the rows holding those serials instead of taking the quantity FIFO.
                StockUnit missingStock = new StockUnit() { Quantity = it, Serials = actual.Serials };
                stockTakeMissing(stockList, missingStock, documentLink);
                return;
            }

            // 4. System Available < current: Extra, Increase Stock
            StockUnit extraStock = null;
            // construct extra stock
            string baseLineFilter = $"it.ProductId = {model.Id}";
            // The template for the extra row is the product's oldest row in any store, fetched
            // without the store filter used above.
            var baseLine = GetCollection(baseLineFilter);
            var oldestBase = baseLine.OrderBy(x => x.Audit.CreatedDate).FirstOrDefault();
            extraStock = new StockUnit()
            {
                ProductId = model.Id,
                Quantity = -it,
                StoreId = actual.StoreId
            };
            if (oldestBase != null)
            {
                extraStock.Unit = oldestBase.Unit;
                extraStock.UnitValue = oldestBase.UnitCost;
                extraStock.StockStateId = oldestBase.StockStateId;
            }
            else
            {
                // With no rows to copy, the unit falls back to the product's TypicalUnit and
                // getUnitCost, and StockStateId stays unset.
                var cost = getUnitCost(model.Id);
                extraStock.Unit = model.TypicalUnit;
                extraStock.UnitValue = cost;
            }

            stockTakeExtra(model, extraStock, documentLink);
        }

        /// <summary>
        /// Adds one row holding the whole surplus, without serials, and logs it as StockTakeExtra.
        /// </summary>
        private void stockTakeExtra(Product model, StockUnit extraUnit, EntityLink docLink)
        {
            var stock = new Stock()
            {
                ProductId = model.Id,
                Unit = extraUnit.Unit,
                UnitCost = extraUnit.UnitValue,
                Quantity = extraUnit.Quantity.GetValueOrDefault(),
                StoreId = extraUnit.StoreId,
                StockStateId = extraUnit.StockStateId,
                Link = docLink,
            };
            var savedStock = Submit(stock);

            if (recordStockTransaction)
            {
                StockTransactions.StockTakeExtra(savedStock, docLink);
            }
        }

        /// <summary>
        /// Works on the rows StockTake prepared: already sorted oldest first and, when serials were
        /// given, narrowed to rows holding them.
        /// </summary>
        private void stockTakeMissing(List<Stock> stockList, StockUnit missingUnit, EntityLink docLink)
        {
            if (missingUnit.Serials != null && missingUnit.Serials.Any())
            {
                foreach (var serial in missingUnit.Serials)
                {
                    // SingleOrDefault throws InvalidOperationException if two rows in the list
                    // hold the same serial. A serial held by no row is passed over without error.
                    var stock = stockList.SingleOrDefault(x => x.Serials != null && x.Serials.Any(y => y.Serial == serial));
                    if (stock != null)
                    {
                        // The row is set to 0 whatever it held, logged with quantity 1 and the
                        // serial, and then, being at 0, deleted.
                        stock.Quantity = 0;
                        Submit(stock);
                        if (recordStockTransaction)
                        {
                            StockTransactions.StockTakeMissing(stock, docLink, 1, serial);
                        }
                        if (stock.Quantity == 0)
                        {
                            Delete(stock);
                        }
                    }
                }

                return;
            }

            // Default First-In-First-Out (FIFO)
            var remaining = missingUnit.Quantity.GetValueOrDefault();
            decimal totalPrice = 0;
            foreach (var stock in stockList)
            {
                if (remaining == 0)
                {
                    break;
                }

                double quantity = stock.Quantity;
                if (remaining >= quantity)
                {
                    remaining -= quantity;
                    totalPrice += (decimal)stock.Quantity * stock.UnitCost.GetValueOrDefault();
                    stock.Quantity = 0;
                }
                else
                {
                    stock.Quantity -= remaining;
                    totalPrice += (decimal)remaining * stock.UnitCost.GetValueOrDefault();
                    remaining = 0;
                }
                Submit(stock);
                double q = stock.Quantity == 0 ? quantity : quantity - stock.Quantity;
                if (recordStockTransaction)
                {
                    StockTransactions.StockTakeMissing(stock, docLink, q);
                }
                if (stock.Quantity == 0)
                {
                    Delete(stock);
                }
            }
        }

        /// <summary>
        /// <para>Update in Stock</para>
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="docLink"></param>
        public void StockTransferIn(Stock stock, EntityLink docLink)
        {
            // Only the status changes back to Normal, which takes the row out of
            // GetInTransferStock's results; store, quantity and link stay as StockTransferOut set
            // them.
            stock.Status = StockStatus.Normal;
            var savedStock = Submit(stock);

            if (recordStockTransaction)
            {
                StockTransactions.TransferIn(savedStock, docLink);
            }
        }

        /// <summary>
        /// Find all stock in the stock transfer.
        /// </summary>
        /// <param name="stockTransferLineId"></param>
        /// <returns></returns>
        public List<Stock> GetInTransferStock(int stockTransferLineId)
        {
            List<Stock> result;
            using (EnterpriseContext context = new EnterpriseContext())
            {
                result = context.Stocks.Where(x => x.Status == StockStatus.InTransfer && x.StockTransferLineId == stockTransferLineId).ToList();
                // Serials are loaded for each row while the context is still open, so the returned
                // rows carry them after the context is disposed.
                result.ForEach(x => context.Entry(x).Collection(y => y.Serials).Load());
            }

            return result;
        }

        public void WorkInProgress(Stock stock, EntityLink docLink)
        {
            // The row's link is replaced by docLink, so later lookups by link find docLink instead
            // of the document the row came in on.
            stock.Status = StockStatus.WorkInProgress;
            stock.Link = docLink;
            var savedStock = Submit(stock);

            if (recordStockTransaction)
            {
                StockTransactions.WorkInProgress(savedStock, docLink);
            }
        }

        /// <summary>
        /// <para>Remove 1 unit from the stock, and add corresponding products to the stock that is unpacked from this container</para>
        /// </summary>
        /// <param name="stock"></param>
        /// <param name="docLink"></param>
        public void Unpack(Stock stock, EntityLink docLink)
        {
            // A row already at 0 is only deleted: nothing is unpacked or logged.
            if (stock.Quantity == 0)
            {
                Delete(stock);
            }
            else
            {
                // One container unit is taken off before the product is looked up. A failed lookup
                // or a zero multiplier below therefore throws after the container row has already
                // been saved or deleted.
                stock.Quantity -= 1;
                if (stock.Quantity == 0)
                {
                    Delete(stock);
                }
                else
                {
                    Submit(stock);
                }

                var product = Container.Resolve<IServiceBase<Product>>().GetItemById(stock.ProductId);
                // BaseProductId.Value throws InvalidOperationException for a product that has no
                // base product.
                var baseProduct = Container.Resolve<IServiceBase<Product>>().GetItemById(product.BaseProductId.Value);
                if (product.BaseProductMultiple.GetValueOrDefault() == 0)
                {
                    throw new ApplicationException("Base Product Multiplier can not be 0");
                }

                var baseStock = new Stock()
                {
                    ProductId = product.BaseProductId.Value,
                    Unit = baseProduct.TypicalUnit,
                    UnitCost = stock.UnitCost / (decimal)(product.BaseProductMultiple.GetValueOrDefault()),
                    Quantity = product.BaseProductMultiple.GetValueOrDefault(),
                    StoreId = stock.StoreId,
                    StockStateId = stock.StockStateId
                };
                // The base row holds BaseProductMultiple units, with the container's cost spread
                // across them, in the container's store and state, and has no link. Example: a
                // container costing 120 with a multiple of 12 gives 12 units at 10 each.
                Submit(baseStock);

                if (recordStockTransaction)
                {
                    // Logged as one unit out of the container row and the whole new base row in.
                    StockTransactions.UnpackFrom(stock, docLink, quantity: 1);
                    StockTransactions.UnpackTo(baseStock, docLink);
                }
            }
        }
    }
}
