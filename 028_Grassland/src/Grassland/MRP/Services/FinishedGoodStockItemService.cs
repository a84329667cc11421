/*
 * Builds a read-only stock list of every non-deleted product that is not flagged as material, with
 * its total quantity, its average unit cost, and its price converted through the product's
 * currency. GetCollection does all the work inside one context, and Query wraps its result. The
 * single-item, submit and delete members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Services;
using System.Data.Entity;

namespace Grassland.MRP.Services
{
    public class FinishedGoodStockItemService : IServiceBase<FinishedGoodStockItem>, ICollectionService<FinishedGoodStockItem>, IDeleteService<FinishedGoodStockItem>
    {
        /// <summary>
        /// Both parameters are ignored, so the full list is always built. Results are materialized
        /// inside the using block so they outlive the context.
        /// </summary>
        public System.Collections.Generic.IEnumerable<FinishedGoodStockItem> GetCollection(string query = null, string[] includes = null)
        {
            List<FinishedGoodStockItem> result = null;

            using (var entities = new EnterpriseContext())
            {
                var currencies = entities.Currencies.Where(x => !x.Audit.Deleted).ToList();

                result = entities.Products.Include("Stocks").Where(x => !x.Audit.Deleted && !x.Type.HasFlag(ProductType.Material)).ToList().Select(x =>
                {
                    var stockValue = 0m;

                    // Cost is computed only when every stock row has a unit cost. A product with
                    // no stock rows also passes this test, but its sum is 0.
                    if (x.Stocks.All(y => y.UnitCost.HasValue))
                    {
                        stockValue = x.Stocks.Sum(y => y.UnitCost.Value * (decimal)y.Quantity);
                    };

                    decimal? unitCost = null;

                    // This is a weighted average: rows of 2 at 10 and 3 at 20 give 80 / 5 = 16. A
                    // value of zero leaves the cost null.
                    if (stockValue != 0m)
                    {
                        unitCost = stockValue / x.Stocks.Sum(y => (decimal)y.Quantity);
                    }

                    var currencySymbol = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;

                    var currencyValue = x.UnitPrice;
                    var currencyRate = 1.0m;

                    // Without a CurrencyId, the thread culture's symbol and a rate of 1 are kept.
                    // With one, Single throws unless exactly one non-deleted currency has that Id.
                    // Cost and price are then divided by its rate: a cost of 16 at rate 4 becomes
                    // 4, and a null cost stays null.
                    if (x.Dynamic.ContainsProperty("CurrencyId"))
                    {
                        var currency = currencies.Single(y=> y.Id== x.Dynamic.GetProperty<int>("CurrencyId"));
                        currencySymbol = currency.Symbol;
                        currencyRate = currency.Rate;
                        unitCost /= currencyRate;
                        currencyValue /= currencyRate;
                    }


                    return new FinishedGoodStockItem
                    {
                        ProductId = x.Id,
                        ItemCode = x.ItemCode,
                        Name = x.Name,
                        Unit=x.TypicalUnit,
                        Quantity = x.Stocks.Sum(y => y.Quantity),
                        UnitCost = unitCost,
                        CurrencySymbol = currencySymbol,
                        CurrencyValue = currencyValue,
                        CurrencyRate = currencyRate
                    };
                }).ToList();
            }

            return result;
        }

        /// <summary>
        /// The list is computed on read, so deleting, fetching single items and submitting are
        /// refused.
        /// </summary>
        public void Delete(FinishedGoodStockItem item)
        {
            throw new NotSupportedException();
        }

        public FinishedGoodStockItem GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public FinishedGoodStockItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public FinishedGoodStockItem Submit(FinishedGoodStockItem model)
        {
            throw new NotSupportedException();
        }

        public IResultSet<FinishedGoodStockItem> Query(QueryModel query)
        {
            // The QueryModel is not applied; the whole collection is returned in List.
            var list = GetCollection();

            var result = new ResultSet<FinishedGoodStockItem>()
            {
                List = list
            };

            return result;
        }
    }
}
