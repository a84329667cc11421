/*
 * Presents stock records as detail view items, each carrying its product, store, first serial and
 * transaction history. GetCollection and Query both delegate to the Stocks service and project
 * each stock into the same shape. Before querying, Query rewrites view field names in the main
 * filter, the extra filters and the sort into stock paths, and fixes the navigation includes. Only
 * these two read methods are implemented; the others throw.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Services
{
    public class StockDetailViewItemService : IServiceBase<StockDetailViewItem>
    {
        [Dependency]
        public IServiceBase<Stock> Stocks { get; set; }

        public IEnumerable<StockDetailViewItem> GetCollection(string query = null, string[] includes = null)
        {
            // Product and Audit are read without null checks, so each stock must have them
            // present; only Store is checked for null. Serial is the first attached serial, or
            // empty when there is none. Transaction rows take StoreName from the parent stock's
            // store, not from their own StoreId.
            return Stocks.GetCollection(query, includes).Select(x => new StockDetailViewItem
            {
                Id = x.Id,
                On = x.Audit.CreatedDate,
                LastUpdateDate = x.Audit.UpdatedDate,
                ProductId = x.ProductId,
                ItemCode = x.Product.ItemCode,
                ProductName = x.Product.Name,
                Unit = x.Unit,
                UnitCost = x.UnitCost,
                Quantity = x.Quantity,
                StoreId = x.StoreId,
                StoreName = x.Store == null ? null : x.Store.Name,
                Link = x.Link,
                Status = x.Status,
                Serial = x.Serials.Any() ? x.Serials.First().Serial : string.Empty,
                Transactions = x.StockTransactions.Select(y => new StockTransactionDetailView
                {
                    Id = y.Id,
                    TransactedOn = y.Audit.CreatedDate,
                    Unit = y.Unit,
                    UnitCost = y.UnitCost,
                    Quantity = y.Quantity,
                    StoreId = y.StoreId,
                    StoreName = x.Store == null ? null : x.Store.Name,
                    Link = y.Link,
                    Remark = y.Remark,
                    Type = y.TransactionType
                }).ToList()
            });
        }

        public void Delete(StockDetailViewItem item)
        {
            throw new NotImplementedException();
        }

        public StockDetailViewItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public StockDetailViewItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public StockDetailViewItem Submit(StockDetailViewItem model)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Doubles single quotes so the text stays inside the quoted LIKE literal, and turns null
        /// into empty; O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeSearchText(string text)
        {
            return (text ?? string.Empty).Replace("'", "''");
        }

        public IResultSet<StockDetailViewItem> Query(QueryModel query)
        {
            // The mapping changes the caller's QueryModel in place. Type values not listed pass
            // through unchanged.
            switch (query.Type)
            {
                case "ItemCode":
                    query.Type = "Product.ItemCode";
                    break;
                case "ProductName":
                    query.Type = "Product.Name";
                    break;
                case "On":
                    query.Type = "Audit.CreatedDate";
                    break;
                // Serial is not a single column on stock, so the filter becomes an EXISTS subquery
                // over the stock's Serials, with it. naming the stock row being filtered. Search
                // text 12'3 yields LIKE'%12''3%'. Type itself stays Serial.
                case "Serial":
                    query.Query = $"EXISTS(SELECT r.Id FROM it.Serials AS r WHERE r.Serial LIKE'%{EscapeSearchText(query.SearchText)}%')";
                    break;
                case "StoreName":
                    query.Type = "Store.Name";
                    break;
                default:
                    break;
            }
            if (query.MultipleFilters != null)
            {
                // Each extra filter goes through the same name mapping, which again rewrites the
                // caller's filter objects.
                query.MultipleFilters.ForEach(x =>
                {
                    switch (x.ParameterName)
                    {
                        case "ItemCode":
                            x.ParameterName = "Product.ItemCode";
                            break;
                        case "ProductName":
                            x.ParameterName = "Product.Name";
                            break;
                        case "On":
                            x.ParameterName = "Audit.CreatedDate";
                            break;
                        case "Serial":
                            // The pattern uses the filter's own text.
                            x.Query = $"EXISTS(SELECT r.Id FROM it.Serials AS r WHERE r.Serial LIKE'%{EscapeSearchText(x.QueryText)}%')";
                            break;
                        case "StoreName":
                            x.ParameterName = "Store.Name";
                            break;
                        default:
                            break;
                    }
                });
            }
            // Any sort string containing it.Serial is cleared, since Serials holds many values and
            // gives no single one to order by.
            if (query != null && query.Sort != null && query.Sort.Contains("it.Serial"))
            {
                query.Sort = null;
            }
            // Includes are overwritten, not merged, so any includes the caller passed are
            // discarded. These four navigations are the ones the projection below reads.
            query.Includes = new string[] { "Store", "Product", "StockTransactions", "Serials" };
            // Paging is done by Stocks.Query. The projection maps only the returned page, and the
            // paging figures are copied unchanged into the new result set.
            var list = Stocks.Query(query);
            var result = list.List.Select(x => new StockDetailViewItem
            {
                Id = x.Id,
                On = x.Audit.CreatedDate,
                LastUpdateDate=x.Audit.UpdatedDate,
                ProductId=x.ProductId,
                ItemCode=x.Product.ItemCode,
                ProductName= x.Product.Name,
                Unit=x.Unit,
                UnitCost=x.UnitCost,
                Quantity=x.Quantity,
                StoreId=x.StoreId,
                StoreName=x.Store==null?null:x.Store.Name,
                Link=x.Link,
                Status=x.Status,
                Serial = x.Serials.Any() ? x.Serials.First().Serial : string.Empty,
                Transactions= x.StockTransactions.Select(y => new StockTransactionDetailView
                {
                    Id=y.Id,
                    TransactedOn=y.Audit.CreatedDate,
                    Unit=y.Unit,
                    UnitCost=y.UnitCost,
                    Quantity=y.Quantity,
                    StoreId=y.StoreId,
                    StoreName = x.Store == null ? null : x.Store.Name,
                    Link=y.Link,
                    Remark=y.Remark,
                    Type=y.TransactionType
                }).ToList()
            }).ToList();
            return new ResultSet<StockDetailViewItem>
            {
                CurrentPage = list.CurrentPage,
                PageSize = list.PageSize,
                TotalItems = list.TotalItems,
                List = result
            };
        }
    }
}
