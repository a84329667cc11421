/*
 * Builds a settlement report by reading five kinds of documents (sales bills, cash bills,
 * receipts, payments and sales orders) for a date range and an optional branch, and flattening
 * their money movements into SettlementReportItem rows. Query is the entry point; it picks
 * GetSettlementReport or GetPaymentMethodDetailReport from the query model's PaymentMethodDetail
 * flag. Both methods build one text condition per source and load the documents through injected
 * services. They turn each receipt line or document into a row, take the payment method name from
 * one in-memory list of payment methods, and keep only the sources named in includes. Money taken
 * in is a positive debit, outgoing payments a negative amount with a credit, and the other
 * interface members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;

namespace ObsaLin.Services
{
    /// <summary>
    /// The attribute names SettlementReportItemQueryModel as this service's query type, which is
    /// the type Query casts its argument to; Query is the only member here that returns data.
    /// </summary>
    [ServiceQueryType(QueryType = typeof(SettlementReportItemQueryModel))]
    public class SettlementReportService :
        IServiceBase<SettlementReportItem>,
        ICollectionService<SettlementReportItem>,
        IDeleteService<SettlementReportItem>
    {
        /// <summary>
        /// The source services are set by Unity property injection through the Dependency
        /// attribute, so they stay null unless the object is built by the container, and the report
        /// methods need all six set.
        /// </summary>
        [Dependency]
        public IServiceBase<SalesBill> SalesBills { get; set; }

        [Dependency]
        public IServiceBase<CashBill> CashBills { get; set; }

        [Dependency]
        public IServiceBase<Receipt> Receipts { get; set; }

        [Dependency]
        public ICollectionService<Payment> Payments { get; set; }

        /// <summary>
        /// Payment methods are read only to turn each row's PaymentMethodId into the name shown as
        /// PaymentType.
        /// </summary>
        [Dependency]
        public IServiceBase<PaymentMethod> PaymentMethods { get; set; }

        [Dependency]
        public IServiceBase<SalesOrder> SalesOrders { get; set; }

        /// <summary>
        /// Returns one row per receipt line of sales bills, cash bills and sales orders, and one
        /// row per receipt and per payment document, for documents dated from start to end
        /// inclusive. A null or non-positive branchId covers every branch. A null includes returns
        /// every source; an array returns only the sources it names, matched case-sensitively, so
        /// an empty array gives an empty list.
        /// </summary>
        public IEnumerable<SettlementReportItem> GetSettlementReport(DateTime start, DateTime end, int? branchId, string[] includes = null)
        {
            // All payment methods are loaded once with no condition so every row below finds its
            // name in memory; each PaymentMethodId met must match exactly one of them, or Single
            // throws InvalidOperationException.
            var paymentMethods = PaymentMethods.GetCollection();
            // Each source gets its own condition because the excluded status differs: the Void
            // status for sales bills, Canceled for the other four. BETWEEN keeps both bounds, and
            // formatting to the second drops any fraction of a second from start and end.
            var commonCondition = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                                      DocumentStatusQuery.GenerateNot(SalesBillStatus.Void),
                                      start, end);
            // The other sources' bounds are formatted to the second as well, so every source
            // covers the same range.
            var salesCostCommonCondition = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled),
                start, end);
            var receiptCommonCondition = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                DocumentStatusQuery.GenerateNot(ReceiptStatus.Canceled), start, end);
            var paymentCommonCondition = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                DocumentStatusQuery.GenerateNot(PaymentStatus.Canceled), start, end);
            var orderCommonCondition = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                DocumentStatusQuery.GenerateNot(SalesOrderStatus.Canceled), start, end);
            // The branch filter is appended to all five conditions alike; for branchId 3 each one
            // gains " AND it.BranchId = 3".
            if (branchId != null && branchId.Value > 0)
            {
                commonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
                salesCostCommonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
                receiptCommonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
                paymentCommonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
                orderCommonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
            }
            // Bills and orders name their receipt-line collections as includes because the
            // SelectMany projections below read those lines; receipts and payments carry a single
            // amount each and name none.
            var salesBills = SalesBills.GetCollection(commonCondition, new[] { "SalesBillReceipts" });
            var cashBills = CashBills.GetCollection(salesCostCommonCondition, new[] { "CashBillReceipts" });
            var receipts = Receipts.GetCollection(receiptCommonCondition);
            var payments = Payments.GetCollection(paymentCommonCondition);
            var salesOrders = SalesOrders.GetCollection(orderCommonCondition, new[] { "SalesOrderReceipts" });

            // SelectMany pairs every bill with each of its receipt lines, so a bill paid with two
            // methods yields two rows and a bill with no lines yields none. PaymentTime is the
            // bill's audit creation time, while the range above tested the document date, so the
            // two can differ.
            var retailReceiptInfo = salesBills.SelectMany(x => x.SalesBillReceipts, (salesBill, payment) => new { SalesBill = salesBill, Payment = payment })
                                       .Select(x => new SettlementReportItem
                           {
                               PaymentTime = x.SalesBill.Audit.CreatedDate,
                               PaymentType = paymentMethods.Single(y => y.Id == x.Payment.PaymentMethodId).Name,
                               PaymentMethodId = x.Payment.PaymentMethodId,
                               Reference = x.Payment.PaymentDetail,
                               Amount = x.Payment.UnitValue,
                               DocumentId = x.SalesBill.DocumentId,
                               Debit = x.Payment.UnitValue
                           }).ToList();

            var cashBillReceiptInfo = cashBills.SelectMany(x => x.CashBillReceipts, (cashBill, payment) => new { CashBill = cashBill, Payment = payment })
                                       .Select(x => new SettlementReportItem
                                       {
                                           PaymentTime = x.CashBill.Audit.CreatedDate,
                                           PaymentType = paymentMethods.Single(y => y.Id == x.Payment.PaymentMethodId).Name,
                                           PaymentMethodId = x.Payment.PaymentMethodId,
                                           Reference = x.Payment.PaymentDetail,
                                           Amount = x.Payment.UnitValue,
                                           DocumentId = x.CashBill.DocumentId,
                                           Debit = x.Payment.UnitValue
                                       }).ToList();

            // Receipts carry one payment method and one total each, so they map one to one onto
            // rows; their reference comes from PaymentReference rather than a line's
            // PaymentDetail.
            var receiptInfo = receipts.Select(x => new SettlementReportItem
                                      {
                                          PaymentTime = x.Audit.CreatedDate,
                                          PaymentType = paymentMethods.Single(y => y.Id == x.PaymentMethodId).Name,
                                          PaymentMethodId = x.PaymentMethodId,
                                          Reference = x.PaymentReference,
                                          Amount = x.Currency.Total,
                                          DocumentId = x.DocumentId,
                                          Debit = x.Currency.Total
                                      })
                                      .ToList();

            // Payments run the other way: Amount is the negated total and Credit holds the total,
            // so a payment of 50 gives Amount -50 and Credit 50, and summing Amount over all rows
            // nets money in against money out.
            var paymentInfo = payments.Select(x => new SettlementReportItem
                                      {
                                          PaymentTime = x.Audit.CreatedDate,
                                          PaymentType = paymentMethods.Single(y => y.Id == x.PaymentMethodId).Name,
                                          PaymentMethodId = x.PaymentMethodId,
                                          Reference = x.PaymentDetail,
                                          Amount = -x.Currency.Total,
                                          DocumentId = x.DocumentId,
                                          Credit = x.Currency.Total
                                      })
                                      .ToList();

            // Sales order receipt lines are flattened like bill lines, one row per line, timed by
            // the order's creation.
            var orderReceiptInfo = salesOrders.SelectMany(x => x.SalesOrderReceipts, (salesOrder, payment) => new { SalesOrder = salesOrder, Payment = payment })
                                              .Select(x => new SettlementReportItem
                                              {
                                                  PaymentTime = x.SalesOrder.Audit.CreatedDate,
                                                  PaymentType = paymentMethods.Single(y => y.Id == x.Payment.PaymentMethodId).Name,
                                                  PaymentMethodId = x.Payment.PaymentMethodId,
                                                  Reference = x.Payment.PaymentDetail,
                                                  Amount = x.Payment.UnitValue,
                                                  DocumentId = x.SalesOrder.DocumentId,
                                                  Debit = x.Payment.UnitValue
                                              }).ToList();

            // Every projection above is already materialized with ToList, so the includes checks
            // only choose which finished lists are appended, in a fixed order: sales bills, cash
            // bills, receipts, payments, sales orders.
            var reports = new List<SettlementReportItem>();

            if (includes == null || includes.Contains("SalesBill"))
            {
                reports.AddRange(retailReceiptInfo);
            }
            if (includes == null || includes.Contains("CashBill"))
            {
                reports.AddRange(cashBillReceiptInfo);
            }
            if (includes == null || includes.Contains("Receipt"))
            {
                reports.AddRange(receiptInfo);
            }
            // The key for payment rows is PurchasePayment, not Payment; a caller must pass that
            // exact string to get them.
            if (includes == null || includes.Contains("PurchasePayment"))
            {
                reports.AddRange(paymentInfo);
            }
            if (includes == null || includes.Contains("SalesOrder"))
            {
                reports.AddRange(orderReceiptInfo);
            }

            // The list is returned unsorted, grouped by source in the order appended.
            return reports;
        }

        /// <summary>
        /// This is the same as GetSettlementReport, but the result can be narrowed to one payment
        /// method.
        /// </summary>
        public IEnumerable<SettlementReportItem> GetPaymentMethodDetailReport(DateTime start, DateTime end, int? branchId, int paymentMethodId = 0, string[] includes = null)
        {
            // Loading, conditions and projections repeat GetSettlementReport step for step and
            // only the final filter differs, so a change to the conditions or mapping in one
            // method must be made in both for the two reports to agree.
            var paymentMethods = PaymentMethods.GetCollection();
            var commonCondition = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                                      DocumentStatusQuery.GenerateNot(SalesBillStatus.Void),
                                      start, end);
            var salesCostCommonCondition = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled),
                start, end);
            var receiptCommonCondition = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                DocumentStatusQuery.GenerateNot(ReceiptStatus.Canceled), start, end);
            var paymentCommonCondition = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                DocumentStatusQuery.GenerateNot(PaymentStatus.Canceled), start, end);
            var orderCommonCondition = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND DATETIME'{1:yyyy-MM-dd HH:mm:ss}') AND " +
                DocumentStatusQuery.GenerateNot(SalesOrderStatus.Canceled), start, end);
            if (branchId != null && branchId.Value > 0)
            {
                commonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
                salesCostCommonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
                receiptCommonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
                paymentCommonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
                orderCommonCondition += string.Format(" AND it.BranchId = {0}", branchId.Value);
            }
            var salesBills = SalesBills.GetCollection(commonCondition, new[] { "SalesBillReceipts" });
            var cashBills = CashBills.GetCollection(salesCostCommonCondition, new[] { "CashBillReceipts" });
            var receipts = Receipts.GetCollection(receiptCommonCondition);
            var payments = Payments.GetCollection(paymentCommonCondition);
            var salesOrders = SalesOrders.GetCollection(orderCommonCondition, new[] { "SalesOrderReceipts" });

            var retailReceiptInfo = salesBills.SelectMany(x => x.SalesBillReceipts, (salesBill, payment) => new { SalesBill = salesBill, Payment = payment })
                                     .Select(x => new SettlementReportItem
                                     {
                                         PaymentTime = x.SalesBill.Audit.CreatedDate,
                                         PaymentType = paymentMethods.Single(y => y.Id == x.Payment.PaymentMethodId).Name,
                                         PaymentMethodId = x.Payment.PaymentMethodId,
                                         Reference = x.Payment.PaymentDetail,
                                         Amount = x.Payment.UnitValue,
                                         DocumentId = x.SalesBill.DocumentId,
                                         Debit = x.Payment.UnitValue
                                     }).ToList();


            var cashBillReceiptInfo = cashBills.SelectMany(x => x.CashBillReceipts, (cashBill, payment) => new { CashBill = cashBill, Payment = payment })
                                       .Select(x => new SettlementReportItem
                                       {
                                           PaymentTime = x.CashBill.Audit.CreatedDate,
                                           PaymentType = paymentMethods.Single(y => y.Id == x.Payment.PaymentMethodId).Name,
                                           PaymentMethodId = x.Payment.PaymentMethodId,
                                           Reference = x.Payment.PaymentDetail,
                                           Amount = x.Payment.UnitValue,
                                           DocumentId = x.CashBill.DocumentId,
                                           Debit = x.Payment.UnitValue
                                       }).ToList();


            var receiptInfo = receipts.Select(x => new SettlementReportItem
            {
                PaymentTime = x.Audit.CreatedDate,
                PaymentType = paymentMethods.Single(y => y.Id == x.PaymentMethodId).Name,
                PaymentMethodId = x.PaymentMethodId,
                Reference = x.PaymentReference,
                Amount = x.Currency.Total,
                DocumentId = x.DocumentId,
                Debit = x.Currency.Total
            })
                                      .ToList();

            var paymentInfo = payments.Select(x => new SettlementReportItem
            {
                PaymentTime = x.Audit.CreatedDate,
                PaymentType = paymentMethods.Single(y => y.Id == x.PaymentMethodId).Name,
                PaymentMethodId = x.PaymentMethodId,
                Reference = x.PaymentDetail,
                Amount = -x.Currency.Total,
                DocumentId = x.DocumentId,
                Credit = x.Currency.Total
            })
                                      .ToList();

            var orderReceiptInfo = salesOrders.SelectMany(x => x.SalesOrderReceipts, (salesOrder, payment) => new { SalesOrder = salesOrder, Payment = payment })
                                              .Select(x => new SettlementReportItem
                                              {
                                                  PaymentTime = x.SalesOrder.Audit.CreatedDate,
                                                  PaymentType = paymentMethods.Single(y => y.Id == x.Payment.PaymentMethodId).Name,
                                                  PaymentMethodId = x.Payment.PaymentMethodId,
                                                  Reference = x.Payment.PaymentDetail,
                                                  Amount = x.Payment.UnitValue,
                                                  DocumentId = x.SalesOrder.DocumentId,
                                                  Debit = x.Payment.UnitValue
                                              }).ToList();

            var reports = new List<SettlementReportItem>();

            if (includes == null || includes.Contains("SalesBill"))
            {
                reports.AddRange(retailReceiptInfo);
            }
            if (includes == null || includes.Contains("CashBill"))
            {
                reports.AddRange(cashBillReceiptInfo);
            }
            if (includes == null || includes.Contains("Receipt"))
            {
                reports.AddRange(receiptInfo);
            }
            if (includes == null || includes.Contains("PurchasePayment"))
            {
                reports.AddRange(paymentInfo);
            }
            if (includes == null || includes.Contains("SalesOrder"))
            {
                reports.AddRange(orderReceiptInfo);
            }

            // A paymentMethodId of 0 keeps every row. Any other value is applied after includes;
            // for example, with includes null and paymentMethodId 4, a cash bill line paid with
            // method 4 stays and a receipt with method 2 is dropped.
            if (paymentMethodId != 0)
            {
                // Rows with no PaymentMethodId are dropped here, and ToList hands back a finished
                // list rather than a deferred query.
                return reports.Where(x => x.PaymentMethodId != null && x.PaymentMethodId.Value == paymentMethodId).ToList();
            }

            return reports;
        }

        /// <summary>
        /// Single-item lookup is not offered: report rows are built on each call rather than read
        /// by id, so GetItem and GetItemById throw NotSupportedException.
        /// </summary>
        public SettlementReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public SettlementReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The argument must be a SettlementReportItemQueryModel; for any other type the as cast
        /// yields null and reading PaymentMethodDetail throws NullReferenceException.
        /// </summary>
        public IResultSet<SettlementReportItem> Query(QueryModel queryModel)
        {
            var model = queryModel as SettlementReportItemQueryModel;

            IEnumerable<SettlementReportItem> result;
            // When PaymentMethodDetail is set, PaymentMethodId narrows the rows; otherwise it is
            // not used. Dates and includes come from the base QueryModel, branch and method from
            // the derived model.
            if (model.PaymentMethodDetail)
            {
                result = GetPaymentMethodDetailReport(queryModel.StartDate, queryModel.EndDate, model.BranchId, model.PaymentMethodId, queryModel.Includes);
            }
            else
            {
                result = GetSettlementReport(queryModel.StartDate, queryModel.EndDate, model.BranchId, queryModel.Includes);
            }
            // Only List is set on the result set; the rows are not paged here, so the caller gets
            // every row in one list.
            return new ResultSet<SettlementReportItem>
                   {
                       List = result
                   };
        }

        /// <summary>
        /// Submit throws NotSupportedException, because rows come only from the source documents
        /// read by the report methods.
        /// </summary>
        public SettlementReportItem Submit(SettlementReportItem model)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// GetCollection with a raw condition is not supported either; a caller needing rows must
        /// build a query model and call Query.
        /// </summary>
        public IEnumerable<SettlementReportItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Delete throws as well, so no member of this class submits or deletes anything.
        /// </summary>
        public void Delete(SettlementReportItem item)
        {
            throw new NotSupportedException();
        }
    }
}
