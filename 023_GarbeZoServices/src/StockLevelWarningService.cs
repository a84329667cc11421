/*
 * Builds stock-level warnings from products whose dynamic data carries a MinimumOrder value and
 * whose stock quantity has fallen below it. Only Query does work; the other service members throw
 * NotSupportedException.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace GarbeZo.Services
{
    public class StockLevelWarningService : IServiceBase<StockLevelWarning>, ICollectionService<StockLevelWarning>, IDeleteService<StockLevelWarning>
    {
        public StockLevelWarning GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public StockLevelWarning GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public IResultSet<StockLevelWarning> Query(QueryModel query)
        {
            using (EnterpriseContext context = new EnterpriseContext())
            {
                // The key check is a plain text match on the stored data, run in the database, so
                // only products that carry MinimumOrder are loaded and later read through
                // Extension.
                var result = context.Products.Include("Stocks").Where(x=>x.Dynamic.Expansion.Contains("\"MinimumOrder\":")).ToList();
                // Runs in memory on the loaded list. With MinimumOrder 10 and StockQuantity 4 a
                // warning is made, but equal values give none. CurrentQuantity shows Quantity, or
                // StockQuantity when Quantity is 0.
                var list = result.Where(x => (int)x.Extension.MinimumOrder > (int)x.StockQuantity).Select(x => new StockLevelWarning() { ProductId = x.Id, ProductName = x.Name, CurrentQuantity = x.Quantity == 0 ? x.StockQuantity : x.Quantity, MinimumOrderQuantity = x.Extension.MinimumOrder }).ToList();
                return new ResultSet<StockLevelWarning>()
                {
                    List = list
                };
            }
        }

        public StockLevelWarning Submit(StockLevelWarning model)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<StockLevelWarning> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public void Delete(StockLevelWarning item)
        {
            throw new NotSupportedException();
        }
    }
}
