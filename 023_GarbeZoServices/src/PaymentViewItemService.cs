/*
 * Exposes payments as flattened view items for display and search, reading everything through the
 * injected payment service. Single-item lookups load one payment and copy its header fields. They
 * join the document numbers of all its lines into one string and take references from the first
 * line that has them. Query rewrites the requested field into a path on the payment entity, or
 * into a subquery for paid-document search. It then forces the vendor and line relations to load,
 * maps the page of payments, and keeps the paging counts.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Services
{
    public class PaymentViewItemService : IServiceBase<PaymentViewItem>, ICollectionService<PaymentViewItem>, IDeleteService<PaymentViewItem>
    {
        [Dependency]
        public IServiceBase<Payment> Payments { get; set; }

        public void Delete(PaymentViewItem item)
        {
            throw new NotImplementedException();
        }

        public PaymentViewItem GetItem(string id, string[] includes = null)
        {
            var item = Payments.GetItem(id, includes);
            // Each line contributes its purchase order number if present, else its invoice number,
            // else an empty string, so lines with order PO1 and invoice PI2 give "PO1, PI2". A
            // line with neither still adds a separator. Each reference id or object comes from the
            // first line that has one, or is null when no line does.
            return new PaymentViewItem
            {
                Id = item.Id,
                DocumentId = item.DocumentId,
                Date = item.Date,
                PaidDocumentId = string.Join(", ", item.PaymentLines.Select(x =>
                    x.PurchaseOrder != null ? x.PurchaseOrder.DocumentId : (
                        x.PurchaseInvoice != null ? x.PurchaseInvoice.DocumentId : string.Empty)).ToList()),
                Total = item.Currency.Total,
                Status = item.Status,
                PurchaseOrderId = item.PaymentLines.Any(x => x.PurchaseOrderId.HasValue) ? item.PaymentLines.First(x => x.PurchaseOrderId.HasValue).PurchaseOrderId : default(int?),
                PurchaseInvoiceId = item.PaymentLines.Any(x => x.PurchaseInvoiceId.HasValue) ? item.PaymentLines.First(x => x.PurchaseInvoiceId.HasValue).PurchaseInvoiceId : default(int?),
                PurchaseOrder = item.PaymentLines.Any(x => x.PurchaseOrder != null) ? item.PaymentLines.First(x => x.PurchaseOrder != null).PurchaseOrder : null,
                PurchaseInvoice = item.PaymentLines.Any(x => x.PurchaseInvoice != null) ? item.PaymentLines.First(x => x.PurchaseInvoice != null).PurchaseInvoice : null,
            };
        }

        /// <summary>
        /// Same mapping as GetItem, but keyed by a nullable int and filling only the reference ids,
        /// not the order and invoice objects.
        /// </summary>
        public PaymentViewItem GetItemById(int? id, string[] includes = null)
        {
            var item = Payments.GetItemById(id, includes);
            return new PaymentViewItem
            {
                Id = item.Id,
                DocumentId = item.DocumentId,
                Date = item.Date,
                PaidDocumentId = string.Join(", ", item.PaymentLines.Select(x =>
                    x.PurchaseOrder != null ? x.PurchaseOrder.DocumentId : (
                        x.PurchaseInvoice != null ? x.PurchaseInvoice.DocumentId : string.Empty)).ToList()),
                Total = item.Currency.Total,
                Status = item.Status,
                PurchaseOrderId = item.PaymentLines.Any(x => x.PurchaseOrderId.HasValue) ? item.PaymentLines.First(x => x.PurchaseOrderId.HasValue).PurchaseOrderId : default(int?),
                PurchaseInvoiceId = item.PaymentLines.Any(x => x.PurchaseInvoiceId.HasValue) ? item.PaymentLines.First(x => x.PurchaseInvoiceId.HasValue).PurchaseInvoiceId : default(int?),
            };
        }

        public PaymentViewItem Submit(PaymentViewItem model)
        {
            throw new NotImplementedException();
        }

        public IResultSet<PaymentViewItem> Query(QueryModel query)
        {
            // View field names are renamed to property paths on the payment entity; any other type
            // passes through unchanged.
            switch (query.Type)
            {
                case "DocumentId":
                    query.Type = "Document.DocumentId";
                    break;
                case "Date":
                    query.Type = "Document.Date";
                    break;
                case "VendorName":
                    query.Type = "Vendor.Name";
                    break;
                case "PaidDocumentId":
                    // Single quotes are doubled before the text is placed inside the quoted LIKE
                    // pattern, so O'Brien becomes O''Brien. Null search text interpolates as
                    // empty, giving the pattern '%%'.
                    var searchText = query.SearchText != null ? query.SearchText.Replace("'", "''") : null;
                    // A payment matches when any of its lines has an order or invoice document
                    // number containing the text.
                    query.Query = $"EXISTS(SELECT r.Id FROM it.PaymentLines AS r WHERE r.PurchaseOrder.Document.DocumentId LIKE '%{searchText}%' OR r.PurchaseInvoice.Document.DocumentId LIKE '%{searchText}%')";
                    break;
            }
            // These includes replace any the caller set, so the vendor and each line's order and
            // invoice are loaded for the mapping below.
            query.Includes = new string[] { "Vendor", "PaymentLines.PurchaseOrder", "PaymentLines.PurchaseInvoice" };
            var paymentResultSet = Payments.Query(query);
            // A payment without a vendor gets an empty vendor name rather than null.
            var list = paymentResultSet.List.Select(x =>
                new PaymentViewItem
                {
                    Id = x.Id,
                    DocumentId = x.Document.DocumentId,
                    Date = x.Date,
                    Total = x.Currency.Total,
                    Status = x.Status,
                    VendorName = x.Vendor != null ? x.Vendor.Name : string.Empty,
                    VendorId = x.VendorId,
                    PaidDocumentId = string.Join(", ", x.PaymentLines.Select(y =>
                    y.PurchaseOrder != null ? y.PurchaseOrder.DocumentId : (
                        y.PurchaseInvoice != null ? y.PurchaseInvoice.DocumentId : string.Empty)).ToList()),
                }
                ).ToList();
            // The paging numbers come from the payment result, so the counts describe the whole
            // query while List holds only this page's mapped items.
            return new ResultSet<PaymentViewItem>
            {
                CurrentPage = paymentResultSet.CurrentPage,
                PageSize = paymentResultSet.PageSize,
                TotalItems = paymentResultSet.TotalItems,
                List = list,
            };
        }

        public IEnumerable<PaymentViewItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }
    }
}
