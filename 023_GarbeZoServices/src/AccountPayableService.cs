/*
 * Builds vendor payable reports from purchase orders and their payment lines: running-balance
 * statements of account, an aging breakdown of outstanding amounts, and a due report. Each public
 * method opens its own EnterpriseContext and loads the orders, with their payment lines and
 * payments, before the context is disposed, so the later work runs on in-memory lists. Both
 * statement methods turn orders into items through extractInformation and then add up a running
 * balance in list order. GetPayableAging calls GetAgingAccount once per vendor, and the due report
 * relies on the injected CurrencyProcessor and Vendors services.
 */
using System;
using GarbeZo.Common;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Services;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Enterprise.Common;



namespace GarbeZo.Services
{
    public class AccountPayableService : IAccountPayableService
    {
        /// <summary>
        /// Dependency-marked properties are set by Unity property injection when the service is
        /// resolved from the container, not through a constructor.
        /// </summary>
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        /// <summary>
        /// Supplies the remaining local balance for each order in extractDueReportInformation.
        /// </summary>
        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

        /// <summary>
        /// Looked up once per vendor group in RetrievePayableDueReport to fill in the vendor name
        /// and phone.
        /// </summary>
        [Dependency]
        public IServiceBase<Vendor> Vendors { get; set; }

        /// <summary>
        /// Each order becomes a credit item for its currency total, and each of its payment lines
        /// becomes a debit item for its local payment value; payment items get no Date. The caller
        /// must already have loaded PaymentLines and each line's Payment. A payment spread over two
        /// orders appears once per line.
        /// </summary>
        private List<VendorStatementOfAccountItem> extractInformation(IEnumerable<PurchaseOrder> purchaseOrders)
        {
            var histories = purchaseOrders
                .Select(po => new VendorStatementOfAccountItem
                {
                    Type = "PurchaseOrder",
                    DocumentId = po.DocumentId,
                    Id = po.Id,
                    Date = po.Date,
                    Description = po.DocumentId,
                    Credit = po.Currency.Total,
                    CreatedOn = po.Audit.CreatedDate,
                    Document = EntityLinkCreator.GenerateLink(po)
                }).ToList();

            var paymentHistory = purchaseOrders.SelectMany(x => x.PaymentLines)
                .Select(x => new VendorStatementOfAccountItem
                {
                    Type = "Payment",
                    DocumentId = x.Payment.DocumentId,
                    Id = x.PaymentId,
                    Description = x.Payment.DocumentId,
                    Debit = x.LocalPaymentValue,
                    CreatedOn = x.Payment.Audit.CreatedDate,
                    Document = EntityLinkCreator.GenerateLink(x.Payment)
                }).ToList();

            
            // Payments are appended after all orders, so the list is grouped by type rather than
            // sorted by date, and the running balances follow this order.
            histories.AddRange(paymentHistory);
            
            return histories;
        }

        /// <summary>
        /// Statement across all vendors; it returns an empty list when no open or received orders
        /// exist.
        /// </summary>
        public List<VendorStatementOfAccountItem> GetAllAccountItems()
        {
            var purchaseOrders = new List<PurchaseOrder>();

            using (var entities = new EnterpriseContext())
            {
                // Only open or received orders are taken.
                purchaseOrders =
                    entities.PurchaseOrders.Where(
                            purchaseOrder => !purchaseOrder.Audit.Deleted &&
                                             (purchaseOrder.Status == PurchaseOrderStatus.Open || purchaseOrder.Status == PurchaseOrderStatus.Received))
                        .ToList();
                // Loading happens inside the using block because extractInformation reads
                // PaymentLines and Payment after the context is disposed.
                purchaseOrders.ForEach(x =>
                {
                    entities.Entry(x).Collection(y => y.PaymentLines).Load();
                    x.PaymentLines.ToList().ForEach(y => { entities.Entry(y).Reference(z => z.Payment).Load(); });
                });
            }
            

            var histories = extractInformation(purchaseOrders);

            if (histories.Any())
            {
                var first = histories.First();
                // Each item contributes debit minus credit, with a missing side counted as 0. For
                // example, a first order of 500 gives -500, and a following 200 payment brings the
                // balance to -300.
                first.Balance = (first.Debit.HasValue ? first.Debit.Value : 0) -
                                (first.Credit.HasValue ? first.Credit.Value : 0);

                foreach (var transaction in histories.Skip(1))
                {
                    transaction.Balance = (transaction.Debit.HasValue ? transaction.Debit.Value : 0) -
                                          (transaction.Credit.HasValue ? transaction.Credit.Value : 0) +
                                          histories[histories.IndexOf(transaction) - 1].Balance;
                }
            }

            return histories;
        }


        /// <summary>
        /// Same statement as GetAllAccountItems, limited to one vendor; orders without a vendor are
        /// left out.
        /// </summary>
        public List<VendorStatementOfAccountItem> GetPayableAccountItems(int vendorId)
        {
            List<PurchaseOrder> purchaseOrders;

            using (var entities = new EnterpriseContext())
            {
                purchaseOrders =
                    entities.PurchaseOrders.Where(
                            purchaseOrder => !purchaseOrder.Audit.Deleted && purchaseOrder.VendorId.HasValue && purchaseOrder.VendorId.Value == vendorId&&
                                             (purchaseOrder.Status == PurchaseOrderStatus.Open || purchaseOrder.Status == PurchaseOrderStatus.Received))
                        .ToList();
                purchaseOrders.ForEach(x =>
                {
                    entities.Entry(x).Collection(y => y.PaymentLines).Load();
                    x.PaymentLines.ToList().ForEach(y => { entities.Entry(y).Reference(z => z.Payment).Load(); });
                });
            }

            var histories = extractInformation(purchaseOrders);
            if (histories.Any())
            {
                var first = histories.First();
                first.Balance = (first.Debit.HasValue ? first.Debit.Value : 0) -
                                (first.Credit.HasValue ? first.Credit.Value : 0);

                foreach (var transaction in histories.Skip(1))
                {
                    transaction.Balance = (transaction.Debit.HasValue ? transaction.Debit.Value : 0) -
                                          (transaction.Credit.HasValue ? transaction.Credit.Value : 0) +
                                          histories[histories.IndexOf(transaction) - 1].Balance;
                }
            }

            return histories;
        }

       
        /// <summary>
        /// One aging row per vendor that has any order not Closed or Canceled; each vendor then
        /// gets its own GetAgingAccount query.
        /// </summary>
        public IEnumerable<PayableAgingReportItem> GetPayableAging()
        {
            var list = new List<PayableAgingReportItem>();
            List<Vendor> vendors;
            using (var entities = new EnterpriseContext())
            {
                // Entity SQL query over the Vendors entity set.
                var q = entities.CreateQuery<Vendor>("[Vendors]");
                var query = from vendor in q

                            where vendor.PurchaseOrders.Any(x => x.Status != PurchaseOrderStatus.Closed && x.Status != PurchaseOrderStatus.Canceled)
                            select vendor;
                vendors = query.ToList();


            }
            foreach (var vendor in vendors)
            {
                var aging = this.GetAgingAccount(vendor.Id);
                list.Add(new PayableAgingReportItem
                {
                    VendorName = vendor.Name,
                    BelowThirty = aging.BelowThirty,
                    Sixty = aging.Sixty,
                    Ninety = aging.Ninety,
                    HundredTweenty = aging.HundredTweenty,
                    HundredFifty = aging.HundredFifty,
                    AboveHundredFifty = aging.AboveHundredFifty
                });

            }
            return list;
        }
        /// <summary>
        /// A null vendorId ages the open, non-deleted orders of all vendors together. Payment lines
        /// and their payments are eagerly included so the paid amounts can be summed after the
        /// context closes.
        /// </summary>
        public AgingAccountItem GetAgingAccount(int? vendorId)
        {
            List<PurchaseOrder> purchaseOrders;
            using (var entities = new EnterpriseContext())
            {


                var pos = entities.CreateQuery<PurchaseOrder>("[PurchaseOrders]").Where("it.Audit.Deleted = False")
                    .Where(x => x.Status != PurchaseOrderStatus.Closed && x.Status != PurchaseOrderStatus.Canceled)
                    .Include("PaymentLines.Payment");
                if (vendorId.HasValue)
                {
                    // The vendor filter is added only when an id is given, so a null id keeps
                    // every vendor's orders.
                    pos = pos.Where(x => x.VendorId.HasValue && x.VendorId.Value == vendorId);
                }

                purchaseOrders = pos.ToList();

            }

            var aging = new AgingAccountItem();
            var val = new List<decimal>();
            // Buckets go back from today in 30-day steps. start takes the values today-30, -60,
            // -90, -120 and -150, which gives five loop passes; at -180 the gap of 180 days
            // exceeds 150 and the loop ends.
            var start = DateTime.Today.AddDays(-30);
            while (DateTime.Today - start <= TimeSpan.FromDays(150))
            {
                // Outstanding amount per order is its total minus the payment lines whose payment
                // is Paid. An order dated 45 days ago is not newer than today-30 but is newer than
                // today-60, so it lands in the second bucket.
                var todo = purchaseOrders.Where(x => x.Document.Date > start)
                    .Sum(
                    x =>
                        x.Currency.Total - x.PaymentLines.Where(y => y.Payment.Status==PaymentStatus.Paid).Sum(y => y.LocalPaymentValue).GetValueOrDefault());

                // Removing the orders just counted keeps each order in exactly one bucket.
                purchaseOrders.RemoveAll(x => x.Document.Date > start);

                start = start.AddDays(-30);
                val.Add(todo);
            }

            // Orders still left are dated on or before today-150 and form the sixth value, so val
            // holds six entries that map to the six aging fields.
            var final = purchaseOrders.Sum(x => x.Currency.Total - x.PaymentLines.Where(y => y.Payment.Status == PaymentStatus.Paid).Sum(y => y.LocalPaymentValue).GetValueOrDefault());
            val.Add(final);
            aging.BelowThirty = val[0];
            aging.Sixty = val[1];
            aging.Ninety = val[2];
            aging.HundredTweenty = val[3];
            aging.HundredFifty = val[4];
            aging.AboveHundredFifty = val[5];
            
      
            return aging;

        }

        /// <summary>
        /// Date comes from the order's Document, while DayPastDue counts whole days since the
        /// order's own Date. AmountRemaining is the LocalBalance reported by CurrencyProcessor for
        /// that order.
        /// </summary>
        private List<PayableDueReportItem> extractDueReportInformation(IEnumerable<PurchaseOrder> purchaseOrders)
        {
            var collectionList = new List<PayableDueReportItem>();
            var collection =
                purchaseOrders.Select(x =>
                    new PayableDueReportItem
                    {
                        Id = x.Id,
                        VendorId = x.VendorId,
                        DocumentType = "Purchase Order",
                        DocumentId = x.DocumentId,
                        Date = x.Document.Date,
                        OriginalAmount = x.Currency.Total,
                        DayPastDue = (DateTime.Today - x.Date).Days,
                        AmountRemaining =
                            CurrencyProcessor.RetrieveBalance(x).LocalBalance,
                        CreatedOn = x.Audit.CreatedDate
                    });
            // AddRange runs the deferred Select, so RetrieveBalance is called here for each order.
            collectionList.AddRange(collection);

            return collectionList;
        }

        /// <summary>
        /// Due report over all open or received, non-deleted orders, with vendor contact details
        /// and the vendor's latest order and payment dates added to each row.
        /// </summary>
        public List<PayableDueReportItem> RetrievePayableDueReport()
        {
            var collectionList = new List<PayableDueReportItem>();
            var purchaseOrders = new List<PurchaseOrder>();

            using (var entities = new EnterpriseContext())
            {
                purchaseOrders =
                    entities.PurchaseOrders.Where(
                            purchaseOrder => !purchaseOrder.Audit.Deleted &&
                                             (purchaseOrder.Status == PurchaseOrderStatus.Open || purchaseOrder.Status == PurchaseOrderStatus.Received))
                        .ToList();
                purchaseOrders.ForEach(x =>
                {
                    entities.Entry(x).Collection(y => y.PaymentLines).Load();
                    x.PaymentLines.ToList().ForEach(y => { entities.Entry(y).Reference(z => z.Payment).Load(); });
                });
            }
            collectionList = extractDueReportInformation(purchaseOrders);

            // Items without a VendorId are not grouped, so they keep empty vendor fields.
            collectionList.Where(x => x.VendorId.HasValue).GroupBy(x => x.VendorId.Value).ToList()
                .ForEach((x => {
                    // Each vendor group does one Vendors lookup and opens a separate context for
                    // the two date queries.
                    var vendor = Vendors.GetItemById(x.Key);
                    DateTime? lastPurchaseOrderDate = null;
                    DateTime? lastPaymentDate = null;
                    using (var entities = new EnterpriseContext())
                    {
                        // Latest non-deleted order not Closed or Canceled, picked by
                        // Document.Date; its Date is what gets reported.
                        var lastPurchaseOrder =
                            entities.PurchaseOrders.Where(
                                y => y.VendorId == x.Key && !y.Audit.Deleted && y.Status != PurchaseOrderStatus.Closed &&
                                     y.Status != PurchaseOrderStatus.Canceled).OrderByDescending(y => y.Document.Date).FirstOrDefault();

                        if (lastPurchaseOrder != null)
                        {
                            lastPurchaseOrderDate = lastPurchaseOrder.Date;
                        }

                        // Latest non-deleted, non-canceled payment for the vendor, picked by
                        // Document.Date.
                        var lastPayment =
                           entities.Payments.Where(
                               y => y.VendorId == x.Key && !y.Audit.Deleted && y.Status != PaymentStatus.Canceled).OrderByDescending(y => y.Document.Date).FirstOrDefault();

                       if (lastPayment != null)
                       {
                            lastPaymentDate = lastPayment.Date;
                       }
                    }
                    // Every row in the group gets the same vendor details and dates.
                    x.ToList().ForEach(y => {
                        y.VendorName = vendor.Name;
                        y.PhoneNumber = vendor.PhonePrimary;
                        y.LastPurchaseOrder = lastPurchaseOrderDate;
                        y.LastPayment = lastPaymentDate;
                    });
                }));
            

            return collectionList;
        }
    }
}
