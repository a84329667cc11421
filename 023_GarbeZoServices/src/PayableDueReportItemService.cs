/*
 * Builds a payables aging report from purchase orders. RetrievePayableDueReport loads the
 * qualifying orders with their payment lines and payments and turns each order into one report row
 * through extractDueReportInformation. It then groups the rows by vendor and adds the vendor's
 * name and phone number. It also adds the dates of that vendor's latest purchase order and latest
 * payment. Query is the only interface member here that returns data; the others throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using Grassland.Domain;

namespace GarbeZo.Services
{
    public class PayableDueReportItemService : IServiceBase<PayableDueReportItem>, ICollectionService<PayableDueReportItem>, IDeleteService<PayableDueReportItem>
    {
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

        [Dependency]
        public IServiceBase<Vendor> Vendors { get; set; }

        /// <summary>
        /// DayPastDue counts whole days from the order's Date to today, so an order dated ten days
        /// ago gives 10 and a future date gives a negative number. AmountRemaining is the local
        /// balance the currency processor returns for the order.
        /// </summary>
        private List<PayableDueReportItem> extractDueReportInformation(IEnumerable<PurchaseOrder> purchaseOrders)
        {
            var ps = new List<PayableDueReportItem>();

            var items = purchaseOrders.Select(x =>
                new PayableDueReportItem()
                {
                    Id = x.Id,
                    VendorId = x.VendorId,
                    DocumentType = "Purchase Order",
                    DocumentId = x.DocumentId,
                    Date = x.Document.Date,
                    OriginalAmount = x.Currency.Total,
                    DayPastDue = (DateTime.Today - x.Date).Days,
                    AmountRemaining = CurrencyProcessor.RetrieveBalance(x, null).LocalBalance,
                    CreatedOn = x.Audit.CreatedDate
                });

            // AddRange enumerates the lazy Select, so each row and its balance is computed once,
            // here.
            ps.AddRange(items);

            return ps;
        }

        public List<PayableDueReportItem> RetrievePayableDueReport()
        {
            var ps = new List<PayableDueReportItem>();
            var purchaseOrders = new List<PurchaseOrder>();
            using (var entities = new EnterpriseContext())
            {
                // Only open, received or receiving orders not soft-deleted are reported; the list is
                // materialized before the context closes.
                purchaseOrders = entities.PurchaseOrders.Where(purchaseOrder => !purchaseOrder.Audit.Deleted && (purchaseOrder.Status == PurchaseOrderStatus.Open ||  purchaseOrder.Status == PurchaseOrderStatus.Received || purchaseOrder.Status == PurchaseOrderStatus.Receiving))
                    .ToList();

                // Payment lines and each line's Payment are loaded explicitly while the context is
                // open, because the rows and balances are built after the context is disposed.
                purchaseOrders.ForEach(x =>
                {
                    entities.Entry(x).Collection(y => y.PaymentLines).Load();
                    x.PaymentLines.ToList().ForEach(y => 
                        {
                            entities.Entry(y).Reference(z => z.Payment).Load();
                        });
                });


            }
            ps = extractDueReportInformation(purchaseOrders);
            // Rows without a VendorId get no name, phone or dates. The rows are objects held in
            // ps, so changing the members of a group also changes the returned list. Each vendor
            // group costs one vendor lookup and a fresh context with two queries.
            ps.Where(x => x.VendorId.HasValue).GroupBy(x => x.VendorId.Value).ToList().ForEach(x =>
            {
                var lastPurchaseOrderDate = default(DateTime?);
                var lastPaymentDate = default(DateTime?);

                var vendor = Vendors.GetItemById(x.Key);
                using (var entities = new EnterpriseContext())
                {
                    // Orders are ordered by document date, but the value stored is the order's
                    // Date. Closed orders can count here even though they are not in the report,
                    // because only canceled, draft and deleted orders are excluded.
                    var lastPurchaseOrder = entities.PurchaseOrders.Where(y => y.VendorId == x.Key && !y.Audit.Deleted && y.Status != PurchaseOrderStatus.Canceled && y.Status != PurchaseOrderStatus.Draft).OrderByDescending(y => y.Document.Date).FirstOrDefault();

                    if (lastPurchaseOrder != null)
                    {
                        lastPurchaseOrderDate = lastPurchaseOrder.Date;
                    }

                    // Same approach for payments: the latest non-deleted payment that is not
                    // canceled, ordered by document date, keeping its Date.
                    var lastPayment = entities.Payments.Where(y => y.VendorId == x.Key && !y.Audit.Deleted && y.Status != PaymentStatus.Canceled).OrderByDescending(y => y.Document.Date).FirstOrDefault();

                    if (lastPayment != null)
                    {
                        lastPaymentDate = lastPayment.Date;
                    }


                    x.ToList().ForEach(y =>
                    {
                        y.VendorName = vendor.Name;
                        y.PhoneNumber = vendor.PhonePrimary;
                        y.LastPurchaseOrder = lastPurchaseOrderDate;
                        y.LastPayment = lastPaymentDate;
                    });
                }

            });

            return ps;
        }

        public PayableDueReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public PayableDueReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<PayableDueReportItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public void Delete(PayableDueReportItem item)
        {
            throw new NotSupportedException();
        }

        public PayableDueReportItem Submit(PayableDueReportItem model)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// queryModel is ignored, so every call rebuilds and returns the whole report without
        /// filtering or paging.
        /// </summary>
        public IResultSet<PayableDueReportItem> Query(QueryModel queryModel)
        {
            var items = RetrievePayableDueReport();

            var rs = new ResultSet<PayableDueReportItem>()
            {
                List = items
            };

            return rs;
        }


    }
}
