/*
 * Builds a stock movement report with one row per product, and only Query produces data. Query
 * filters products by brand and, optionally, by availability, then loads them into memory.
 * ToReportItem then totals each product's transactions after the query's start date by type and
 * reads its current stock. Rows with no movement and no stock are dropped. An opening balance is
 * then worked back from the closing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;

namespace GarbeZo.Services
{
    public class StockOnHandReportService : IServiceBase<StockOnHandReportItem>, ICollectionService<StockOnHandReportItem>, IDeleteService<StockOnHandReportItem>
    {
        public StockOnHandReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public StockOnHandReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<StockOnHandReportItem> Query(QueryModel query)
        {
            using (var context = new EnterpriseContext())
            {
                // Lazy loading stays on because ToReportItem reads Transactions, Stocks and Audit
                // after the products are loaded. Those reads run while the context is still open
                // inside this using block.
                context.Configuration.ProxyCreationEnabled = true;
                context.Configuration.LazyLoadingEnabled = true;

                try
                {
                    var products = context.Products.AsQueryable();

                    // Brand must equal the search text exactly.
                    if (!string.IsNullOrEmpty(query.SearchText))
                        products = products.Where(x => x.Brand == query.SearchText);

                    // Only the presence of the OnlyAvailable key matters, not its value. A product
                    // is kept if its stock adds up above zero or it has any transaction on or
                    // after StartDate.
                    if (query.Payload != null && query.Payload.ContainsKey("OnlyAvailable"))
                        products = products.Where(x => x.Stocks.Sum(y => y.Quantity) > 0 || x.Transactions.Where(y => y.Audit.CreatedDate >= query.StartDate).Any());

                    // ToList runs the database query first, so the mapping and the all-zero filter
                    // run in memory, one product at a time.
                    var list = products.ToList().Select(x => ToReportItem(x, query)).Where(x => x.Bought != 0 || x.Sold != 0 || x.SalesReturn != 0 || x.PurchaseReturned != 0 || x.Received != 0 || x.Issued != 0 || x.OnHand != 0).ToList();

                    list.ForEach(x =>
                    {
                        // Reverses the period's movements from the on-hand figure: inflows are
                        // subtracted and outflows added back. Example: OnHand 10, Bought 5,
                        // SalesReturn 1, Received 2, Sold 4, PurchaseReturned 1, Issued 0 gives
                        // 10-5-1-2+4+1+0 = 7.
                        x.Previous = x.OnHand.GetValueOrDefault() - x.Bought.GetValueOrDefault()
                        - x.SalesReturn.GetValueOrDefault() - x.Received.GetValueOrDefault()
                        + x.Sold.GetValueOrDefault() + x.PurchaseReturned.GetValueOrDefault()
                        + x.Issued.GetValueOrDefault();
                    });

                    // PageSize 0 goes with the whole list returned in one page.
                    var resultSet = new ResultSet<StockOnHandReportItem>
                    {
                        List = list,
                        PageSize = 0
                    };

                    return resultSet;
                }
                catch
                {
                    // Any exception in the query or the mapping gives an empty result set to the
                    // caller instead of an error.
                    return new ResultSet<StockOnHandReportItem>
                    {
                        List = new List<StockOnHandReportItem>(),
                        PageSize = 0
                    };
                }
            }
        }

        private static StockOnHandReportItem ToReportItem(Product x, QueryModel query)
        {
            try
            {
                var item = new StockOnHandReportItem
                {
                    ProductId = x.Id,
                    ProductName = x.Name
                };

                item.Bought = (int?)x.Transactions.Where(y => y.Audit.CreatedDate > query.StartDate && y.TransactionType == StockTransactionType.Purchase).Sum(y => y.Quantity);
                // The sign is flipped for outgoing types, so a sales row with Quantity -3 adds 3
                // to Sold. The same holds for PurchaseReturned and Issued below.
                item.Sold = (int?)x.Transactions.Where(y => y.Audit.CreatedDate > query.StartDate && y.TransactionType == StockTransactionType.Sales).Sum(y => -y.Quantity);
                item.SalesReturn = (int?)x.Transactions.Where(y => y.Audit.CreatedDate > query.StartDate && y.TransactionType == StockTransactionType.Return).Sum(y => y.Quantity);
                item.PurchaseReturned = (int?)x.Transactions.Where(y => y.Audit.CreatedDate > query.StartDate && y.TransactionType == StockTransactionType.PurchaseReturn).Sum(y => -y.Quantity);
                item.Received = (int?)x.Transactions.Where(y => y.Audit.CreatedDate > query.StartDate && y.TransactionType == StockTransactionType.StockReceive).Sum(y => y.Quantity);
                item.Issued = (int?)x.Transactions.Where(y => y.Audit.CreatedDate > query.StartDate && y.TransactionType == StockTransactionType.StockIssue).Sum(y => -y.Quantity);

                item.OnHand = (int)x.Stocks.Sum(y => y.Quantity);
                // Quantity-weighted average unit cost. Example: 4 at 2.50 and 6 at 3.00 gives
                // (10+18)/10 = 2.80. A quantity total of zero is replaced by 1 to avoid dividing
                // by zero.
                item.Cost = x.Stocks.Sum(y => Convert.ToDecimal(y.Quantity) * (y.UnitCost ?? 0m))
                    / (decimal)(x.Stocks.Sum(y => y.Quantity) == 0 ? 1 : x.Stocks.Sum(y => y.Quantity));

                // Uses purchases of any date, not only those after StartDate. The Any check keeps
                // First from throwing when there is no purchase.
                item.LastPurchase = x.Transactions.Any(y => y.TransactionType == StockTransactionType.Purchase)
                    ? x.Transactions.OrderByDescending(y => y.Audit.CreatedDate).First(y => y.TransactionType == StockTransactionType.Purchase).Audit.CreatedDate
                    : (DateTime?)null;

                return item;
            }
            catch
            {
                return null;
            }
        }

        public StockOnHandReportItem Submit(StockOnHandReportItem model)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<StockOnHandReportItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(StockOnHandReportItem item)
        {
            throw new NotImplementedException();
        }
    }
}
