/*
 * Builds a purchase-item inquiry report. It selects stock transactions of type Purchase whose
 * audit creation time falls strictly between two instants. Each one becomes a
 * PurchaseItemInquiryReportItem carrying its product's category names and, depending on what the
 * transaction links to, details from a goods received note or a purchase order. GetCollection
 * reads the range from a query string and Query reads it from a QueryModel; both run the same
 * projection inside one EnterpriseContext that lazily loads navigation properties. The other
 * interface members throw NotImplementedException, so the service is read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using System.Data.Entity;
using Microsoft.Practices.Unity;

namespace GarbeZo.Services
{
    public class PurchaseItemInquiryReportService : IServiceBase<PurchaseItemInquiryReportItem>
    {
        public IEnumerable<PurchaseItemInquiryReportItem> GetCollection(string query = null, string[] includes = null)
        {
            // Both "start" and "end" must be present in the parsed query.
            var queryString = QueryStringParser.Parse(query);
            // The value must be exactly fourteen digits in year-month-day-hour-minute-second
            // order, e.g. 20240131235959, or ParseExact throws FormatException; the invariant
            // culture keeps parsing independent of the server locale.
            var start = DateTime.ParseExact(queryString["start"], "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
            var end = DateTime.ParseExact(queryString["end"], "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);

            using (var context = new EnterpriseContext())
            {
                // Lazy loading with proxies lets the projection below read Product, Link,
                // Document, PurchaseOrder and Currency without explicit Include calls; each access
                // may issue its own query.
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;
                // Currencies are loaded once into memory so each per-row symbol lookup below runs
                // in memory instead of querying the database.
                var currencies = context.Currencies.ToList();
                // Both bounds are exclusive: with start 20240101000000, a transaction created
                // exactly at midnight on that day is left out.
                return context.StockTransactions
                    .Where(x => x.TransactionType == StockTransactionType.Purchase && x.Audit.CreatedDate> start && x.Audit.CreatedDate< end)
                    .ToList()
                    .Select(x =>
                    {
                        // Empty strings, not null, are reported when the product has no category.
                        var category1 = string.Empty;
                        var category2 = string.Empty;

                        // Category1 is the product's own category and Category2 its direct parent;
                        // deeper ancestors are not reported.
                        if (x.Product.ProductCategory != null)
                        {
                            category1 = x.Product.ProductCategory.Name;
                            if (x.Product.ProductCategory.ParentCategory != null)
                            {
                                category2 = x.Product.ProductCategory.ParentCategory.Name;
                            }
                        }

                        var item = new PurchaseItemInquiryReportItem()
                        {
                            CreationDate = x.Audit.CreatedDate,
                            Category1 = category1,
                            Category2 = category2,
                            Item = x.Product.ItemCode,
                            Description = x.Product.Name,
                            SerialNumber = x.Serial,
                            Value = x.UnitCost
                        };

                        // Only the two link types are matched; any other link leaves the document,
                        // vendor and currency fields at their defaults.
                        if (x.Link.TypeName == "GoodsReceivedNote")
                        {
                            // Find checks entities already tracked by the context before querying
                            // the database.
                            var grn = context.GoodsReceivedNotes.Find(x.Link.LinkedId);
                            // For a goods received note, its own document id goes to
                            // GoodsReceivedNoteDocumentId, and DocumentId comes from the purchase
                            // order it belongs to, if any.
                            item.GoodsReceivedNoteDocumentId = grn.DocumentId;
                            item.DocumentDate = grn.Document.Date;
                            if (grn.PurchaseOrder != null)
                            {
                                item.DocumentId = grn.PurchaseOrder.DocumentId;
                                item.SupplierInvoice = grn.PurchaseOrder.SupplierInvoice;
                                item.Vendor = grn.PurchaseOrder.VendorName;
                                // A ForeignCurrencyId of 0 leaves Currency unset; otherwise Single
                                // throws unless exactly one loaded currency has that id.
                                if (grn.PurchaseOrder.Currency.ForeignCurrencyId != 0)
                                {
                                    item.Currency = currencies.Single(y => y.Id == grn.PurchaseOrder.Currency.ForeignCurrencyId).Symbol;
                                }
                            }
                        }
                        else if (x.Link.TypeName == "PurchaseOrder")
                        {
                            // A directly linked purchase order fills DocumentId itself and leaves
                            // GoodsReceivedNoteDocumentId unset.
                            var po = context.PurchaseOrders.Find(x.Link.LinkedId);
                            item.DocumentDate = po.Document.Date;
                            item.DocumentId = po.DocumentId;
                            item.SupplierInvoice = po.SupplierInvoice;
                            item.Vendor = po.VendorName;
                            if (po.Currency.ForeignCurrencyId != 0)
                            {
                                item.Currency = currencies.Single(y => y.Id == po.Currency.ForeignCurrencyId).Symbol;
                            }
                        }
                        return item;
                    })
                    .ToList();
            }
        }

        public void Delete(PurchaseItemInquiryReportItem item)
        {
            throw new NotImplementedException();
        }

        public PurchaseItemInquiryReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public PurchaseItemInquiryReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the same items as GetCollection, but takes the range from query.StartDate and
        /// query.EndDate with the same exclusive bounds; no other QueryModel setting is read.
        /// </summary>
        public IResultSet<PurchaseItemInquiryReportItem> Query(QueryModel query)
        {
            using (var context = new EnterpriseContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;
                var currencies = context.Currencies.ToList();

                var results = context.StockTransactions
                    .Where(x => x.TransactionType == StockTransactionType.Purchase && x.Audit.CreatedDate > query.StartDate && x.Audit.CreatedDate < query.EndDate)
                    .ToList()
                    .Select(x =>
                    {
                        var category1 = string.Empty;
                        var category2 = string.Empty;

                        if (x.Product.ProductCategory != null)
                        {
                            category1 = x.Product.ProductCategory.Name;
                            if (x.Product.ProductCategory.ParentCategory != null)
                            {
                                category2 = x.Product.ProductCategory.ParentCategory.Name;
                            }
                        }

                        var item = new PurchaseItemInquiryReportItem()
                        {
                            CreationDate = x.Audit.CreatedDate,
                            Category1 = category1,
                            Category2 = category2,
                            Item = x.Product.ItemCode,
                            Description = x.Product.Name,
                            SerialNumber = x.Serial,
                            Value = x.UnitCost 
                        };

                        if (x.Link.TypeName == "GoodsReceivedNote")
                        {
                            var grn = context.GoodsReceivedNotes.Find(x.Link.LinkedId);
                            item.GoodsReceivedNoteDocumentId = grn.DocumentId;
                            item.DocumentDate = grn.Document.Date;
                            if (grn.PurchaseOrder != null)
                            {
                                item.DocumentId = grn.PurchaseOrder.DocumentId;
                                item.SupplierInvoice = grn.PurchaseOrder.SupplierInvoice;
                                item.Vendor = grn.PurchaseOrder.VendorName;
                                if (grn.PurchaseOrder.Currency.ForeignCurrencyId != 0)
                                {
                                    item.Currency = currencies.Single(y => y.Id == grn.PurchaseOrder.Currency.ForeignCurrencyId).Symbol;
                                }
                            }
                        }
                        else if (x.Link.TypeName == "PurchaseOrder")
                        {
                            var po = context.PurchaseOrders.Find(x.Link.LinkedId);
                            item.DocumentDate = po.Document.Date;
                            item.DocumentId = po.DocumentId;
                            item.SupplierInvoice = po.SupplierInvoice;
                            item.Vendor = po.VendorName;
                            if (po.Currency.ForeignCurrencyId != 0)
                            {
                                item.Currency = currencies.Single(y => y.Id == po.Currency.ForeignCurrencyId).Symbol;
                            }
                        }
                        return item;
                    })
                    .ToList();

                // The results are copied into a new List to fill the result set's List property.
                var resultList = new List<PurchaseItemInquiryReportItem>();
                resultList.AddRange(results);

                // No paging is applied: TotalItems equals the number of returned items, and
                // PageSize 0 goes with a single unpaged list.
                return new ResultSet<PurchaseItemInquiryReportItem>()
                {
                    List = resultList,
                    TotalItems = resultList.Count(),
                    PageSize = 0
                };
            }
        }

        public PurchaseItemInquiryReportItem Submit(PurchaseItemInquiryReportItem model)
        {
            throw new NotImplementedException();
        }
    }
}
