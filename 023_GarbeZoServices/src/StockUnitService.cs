/*
 * Exposes stock records as StockUnit data objects. It turns a query string into a filter
 * expression, fetches the matching records with their serials from the injected Stocks service,
 * and copies each into a flat result. GetCollection and GetItem build the filter the same way from
 * productId and storeId values, and both let a caller-supplied raw query replace it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using System.Linq;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;

namespace GarbeZo.Services
{
    public class StockUnitService : IServiceBase<Grassland.Enterprise.Domain.DTO.StockUnit>,
        ICollectionService<Grassland.Enterprise.Domain.DTO.StockUnit>,
        IDeleteService<Grassland.Enterprise.Domain.DTO.StockUnit>
    {
        /// <summary>
        /// Unity fills these [Dependency] properties after construction, so the public methods
        /// assume Stocks is already set when they are called.
        /// </summary>
        [Dependency]
        public IServiceBase<Stock> Stocks { get; set; }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public IEnumerable<Grassland.Enterprise.Domain.DTO.StockUnit> GetCollection(string query = null, string[] includes = null)
        {

            var qs = QueryStringParser.Parse(query);

            string queryString = null;

            // When both keys are present, the filter combines them. With only one, the filter uses
            // that one alone. With neither, queryString stays null and no filter is passed on.
            if (qs["storeId"] != null && qs["productId"] != null)
            {
                queryString = "it.ProductId = {0} AND it.StoreId = {1}";
            }
            else if (qs["productId"] != null)
            {
                queryString = "it.ProductId = {0}";
            }
            else if (qs["storeId"] != null)
            {
                // The placeholder stays {1} because Format always receives productId first and
                // storeId second, so storeId=7 gives "it.StoreId = 7".
                queryString = "it.StoreId = {1}";
            }

            string realqueryString = null;
            if (!string.IsNullOrEmpty(queryString))
                realqueryString = string.Format(queryString, ToQueryLiteral(qs["productId"]), ToQueryLiteral(qs["storeId"]));

            // A query starting with "?query=" replaces the built filter; "?query=it.Quantity > 0"
            // passes "it.Quantity > 0" unchanged.
            if (query != null && query.StartsWith("?query="))
                realqueryString = query.Substring(7);

            // The Serials include is requested because the mapping below reads x.Serials to list
            // serial strings.
            var result = Stocks.GetCollection(realqueryString, includes: new string[] { "Serials" });

            // Each record becomes one StockUnit, with UnitCost copied into UnitValue and the
            // serial entities reduced to their strings. ToList builds the whole list before
            // returning.
            return result.Select(x => new Grassland.Enterprise.Domain.DTO.StockUnit()
            {
                ProductId = x.ProductId,
                Quantity = x.Quantity,
                StoreId = x.StoreId,
                Unit = x.Unit,
                UnitValue = x.UnitCost,
                Serials = x.Serials.Select(y => y.Serial).ToList()
            }).ToList();
                
        }

        public void Delete(StockUnit item)
        {
            throw new NotImplementedException();
        }

        public StockUnit GetItem(string id, string[] includes = null)
        {
           
            var qs = QueryStringParser.Parse(id);

            string queryString = null;

            if (qs["storeId"] != null && qs["productId"] != null)
            {
                queryString = "it.ProductId = {0} AND it.StoreId = {1}";
            }
            else if (qs["productId"] != null)
            {
                queryString = "it.ProductId = {0}";
            }
            else if (qs["storeId"] != null)
            {
                queryString = "it.StoreId = {1}";
            }
            else
            {
                queryString = "it.Product.ItemCode = '{0}' OR EXISTS(SELECT r.Id FROM it.Serials AS r WHERE r.Serial = '%{0}%')";
            }

            string realqueryString = null;
            if (!string.IsNullOrEmpty(queryString))
                realqueryString = string.Format(queryString, EscapeQuotes(qs["productId"]), EscapeQuotes(qs["storeId"]));

            // A query key in the id replaces whatever filter was built above.
            if(qs["query"] != null)
                realqueryString = qs["query"].ToString();

            var result = Stocks.GetCollection(realqueryString, includes: new string[] { "Serials" });

            // FirstOrDefault returns null when no record matches.
            return result.Select(x => new Grassland.Enterprise.Domain.DTO.StockUnit()
            {
                ProductId = x.ProductId,
                Quantity = x.Quantity,
                StoreId = x.StoreId,
                Unit = x.Unit,
                UnitValue = x.UnitCost,
                Serials = x.Serials.Select(y => y.Serial).ToList()
            }).FirstOrDefault();
        }

        public StockUnit GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public Grassland.Foundation.DTO.IResultSet<StockUnit> Query(Grassland.Foundation.DTO.QueryModel query)
        {
            throw new NotImplementedException();
        }

        public StockUnit Submit(StockUnit model)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Numbers pass through unchanged, and other text is quoted with its quotes doubled: "42"
        /// stays 42, while O'Neil becomes 'O''Neil'. A null stays null, so Format inserts an empty
        /// string.
        /// </summary>
        private static string ToQueryLiteral(string value)
        {
            long number;
            if (value == null || long.TryParse(value, out number))
                return value;

            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Doubles each single quote and returns null for null input.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
