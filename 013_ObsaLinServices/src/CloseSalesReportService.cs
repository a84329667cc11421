/*
 * Builds a closing-sales report from receipts, sales bills and cash bills read through injected
 * services. Each qualifying document becomes one row per summary line, and the document-level
 * fields are repeated on each of its rows. Invoices enter only through fully settled lines of paid
 * receipts, sales bills only when paid, and cash bills only when closed. GetCollection passes a
 * text filter down to the services. Query loads everything and applies a date range to the loaded
 * documents. Both return invoice rows first, then sales bill rows, then cash bill rows.
 */
using System.Linq;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Unity;

namespace ObsaLin.Services
{
    using System;
    using System.Collections.Generic;
    using Grassland.Business;
    using Grassland.Declarative;
    using Grassland.Domain;
    using Grassland.Enterprise.Domain;
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using System.Data.Entity;
    using AutoMapper.QueryableExtensions;

    /// <summary>
    /// Rows are rebuilt from the injected services on every call and nothing is kept between calls.
    /// </summary>
    public class CloseSalesReportService : IServiceBase<CloseSalesReportItem>
    {


        /// <summary>
        /// Unity sets this and the other [Dependency] properties when the container resolves or
        /// builds up the instance; an instance created with new leaves them null, and the report
        /// methods then throw on first use.
        /// </summary>
        [Dependency]
        public ReceiptService Receipts { get; set; }

        [Dependency]
        public InvoiceService Invoices { get; set; }

        [Dependency]
        public CreditNoteService CreditNotes { get; set; }

        [Dependency]
        public IServiceBase<SalesBill> SalesBills { get; set; }

        [Dependency]
        public IServiceBase<CashBill> CashBills { get; set; }

        [Dependency]
        public IServiceBase<SalesOrder> SalesOrders { get; set; }

        /// <summary>
        /// 付款方式服务
        /// </summary>
        [Dependency]
        public IServiceBase<PaymentMethod> PaymentMethods { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// A null query skips the branch stripping below and is passed on to all three services as
        /// null.
        /// </summary>
        public IEnumerable<CloseSalesReportItem> GetCollection(string query = null, string[] includes = null)
        {
            // The loaded payment methods are discarded; the call is made before the cash bills are
            // read, and the cash bill read below includes the payment method of each receipt.
            PaymentMethods.GetCollection();

            List<CloseSalesReportItem> list = new List<CloseSalesReportItem>();

            // Receipts and cash bills are read with the branch clause cut off, while sales bills
            // get the full query.
            var queryWithoutBranch = query;
            // For "it.Total > 0 AND (it.BranchId = 2)", IndexOf returns 13, and Substring(0, 12)
            // keeps "it.Total > 0", dropping the separating space and everything from the clause
            // onward. A clause at position 0 (index 0) or no clause at all (-1) leaves the query
            // whole.
            var index = query == null ? -1 : query.IndexOf("AND (it.BranchId");
            if (index > 0) queryWithoutBranch = query.Substring(0, index - 1);

            // The ReceiptLines.Invoice include gives each receipt line the invoice that the
            // invoice rows below are built from.
            var Receipts = this.Receipts.GetCollection(queryWithoutBranch, new[] { "ReceiptLines.Invoice", "Customer" });

            var SalesOrders = this.SalesBills.GetCollection(query, new[] { "Customer" });

            // Including CashBillReceipts.PaymentMethod loads the receipts that the PaymentValue
            // text is built from.
            var CashBills = this.CashBills.GetCollection(queryWithoutBranch, new[] { "CashBillReceipts.PaymentMethod", "Customer" });

            // A receipt must be Paid, its line must have a zero balance, and the invoice must be
            // Closed. An invoice reached through more than one such line produces its rows once
            // per line. A closed invoice with three summary items yields three rows that share
            // TotalValue and DocumentId.
            var InvoicesSum = Receipts
                .Where(x => x.Status == ReceiptStatus.Paid)
                .SelectMany(x => x.ReceiptLines)
                .Where(x => x.Balance == 0m && x.Invoice != null)
                .Where(x => x.Invoice != null)
                .Select(x => x.Invoice)
                .Where(x => x.Status == InvoiceStatus.Closed && x.Summary != null)
                .SelectMany(x => x.Summary, (invoice, item) => new { Document = invoice, Summary = item })
                .Select(x => new CloseSalesReportItem
                {
                    Type = "Invoice",
                    CreatedDate = x.Document.Audit.CreatedDate,
                    UpdatedDate = x.Document.Audit.UpdatedDate,

                    TotalValue = x.Document.Currency.Total,
                    DocumentId = x.Document.DocumentId,
                    DocumentDate = x.Document.Document.Date,
                    CustomerName = x.Document.CustomerName,
                    SalesPersonName = x.Document.SalesPersonName,
                    SummaryItemName = x.Summary.Name,
                    SummaryItemAmount = x.Summary.Amount,
                    SummaryItemValue = x.Summary.Total,
                    Closed = x.Document.Status == InvoiceStatus.Closed
                }).ToList();

            // A sales bill without a customer is reported as "(Retail)". Closed is true on every
            // row here, because the filter keeps only Paid bills.
            var OrdersSum = SalesOrders
                .Where(x => x.Status == SalesBillStatus.Paid && x.Summary != null)
                .SelectMany(x => x.Summary, (salesBill, item) => new { Document = salesBill, Summary = item })
                .Select(x => new CloseSalesReportItem
                {
                    Type = "Sales Bill",
                    CreatedDate = x.Document.Audit.CreatedDate,
                    UpdatedDate = x.Document.Audit.UpdatedDate,

                    TotalValue = x.Document.Currency.Total,
                    DocumentId = x.Document.DocumentId,
                    DocumentDate = x.Document.Document.Date,
                    CustomerName = x.Document.Customer != null ? x.Document.Customer.Name : "(Retail)",
                    SalesPersonName = x.Document.SalesPersonName,
                    SummaryItemName = x.Summary.Name,
                    SummaryItemAmount = x.Summary.Amount,
                    SummaryItemValue = x.Summary.Total,
                    Closed = x.Document.Status == SalesBillStatus.Paid
                }).ToList();

            // A closed cash bill with receipts Cash 10 and Card 5.5 gets PaymentValue
            // "Cash:10.00,Card:5.50" on each of its rows. The "f2" format uses the current
            // culture's decimal separator.
            var CashBillsSum = CashBills
                .Where(x => x.Status == CashBillStatus.Closed && x.Summary != null)
                .SelectMany(x => x.Summary, (cashBill, item) => new { Document = cashBill, Summary = item })
                .Select(x => new CloseSalesReportItem
                {
                    Type = "Cash Bill",
                    PaymentValue = string.Join(",", x.Document.CashBillReceipts.Select
                    (y => y.PaymentMethodName + ":" + y.UnitValue.ToString("f2")).ToArray()),
                    CreatedDate = x.Document.Audit.CreatedDate,
                    UpdatedDate = x.Document.Audit.UpdatedDate,

                    TotalValue = x.Document.Currency.Total,
                    DocumentId = x.Document.DocumentId,
                    DocumentDate = x.Document.Document.Date,
                    CustomerName = x.Document.CustomerName,
                    SalesPersonName = x.Document.SalesPersonName,
                    SummaryItemName = x.Summary.Name,
                    SummaryItemAmount = x.Summary.Amount,
                    SummaryItemValue = x.Summary.Total,
                    Closed = x.Document.Status == CashBillStatus.Closed
                }).ToList();


            // Appending in this order groups rows by document type; within each group the rows
            // follow the order returned by the service.
            list.AddRange(InvoicesSum);
            list.AddRange(OrdersSum);
            list.AddRange(CashBillsSum);
            return list;
        }

        /// <summary>
        /// Delete, GetItem, GetItemById and Submit all throw NotImplementedException, so report
        /// rows are reached only through GetCollection and Query.
        /// </summary>
        public void Delete(CloseSalesReportItem item)
        {
            throw new NotImplementedException();
        }

        public CloseSalesReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public CloseSalesReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only StartDate and EndDate of the model are read. The three services are called with no
        /// text filter, so no branch clause applies here.
        /// </summary>
        public IResultSet<CloseSalesReportItem> Query(QueryModel query)
        {
            PaymentMethods.GetCollection();

            // Every receipt, sales bill and cash bill is loaded, and the date range is applied
            // afterwards to the loaded documents.
            var Receipts = this.Receipts.GetCollection(null, new[] { "ReceiptLines.Invoice", "Customer" });

            var SalesOrders = this.SalesBills.GetCollection(null, new[] { "Customer" });

            var CashBills = this.CashBills.GetCollection(null, new[] { "CashBillReceipts.PaymentMethod", "Customer" });

            // For invoices the range is tested on the receipt date, not the invoice date, so a
            // paid invoice falls in the period in which it was received. The range runs from
            // StartDate up to but excluding EndDate, which the report screen passes as the start
            // of the period after the range.
            var InvoicesSum = Receipts
                .Where(x => x.Status == ReceiptStatus.Paid && x.Document.Date >= query.StartDate && x.Document.Date < query.EndDate)
                .SelectMany(x => x.ReceiptLines)
                .Where(x => x.Balance == 0m && x.Invoice != null)
                .Where(x => x.Invoice != null)
                .Select(x => x.Invoice)
                .Where(x => x.Status == InvoiceStatus.Closed && x.Summary != null)
                .SelectMany(x => x.Summary, (invoice, item) => new { Document = invoice, Summary = item })
                .Select(x => new CloseSalesReportItem
                {
                    Type = "Invoice",
                    CreatedDate = x.Document.Audit.CreatedDate,
                    UpdatedDate = x.Document.Audit.UpdatedDate,

                    TotalValue = x.Document.Currency.Total,
                    DocumentId = x.Document.DocumentId,
                    DocumentDate = x.Document.Document.Date,
                    CustomerName = x.Document.CustomerName,
                    SalesPersonName = x.Document.SalesPersonName,
                    SummaryItemName = x.Summary.Name,
                    SummaryItemAmount = x.Summary.Amount,
                    SummaryItemValue = x.Summary.Total,
                    Closed = x.Document.Status == InvoiceStatus.Closed
                }).ToList();

            // Sales bills are tested on their own document date, with the same half-open range as
            // receipts.
            var OrdersSum = SalesOrders
                .Where(x => x.Status == SalesBillStatus.Paid && x.Summary != null && x.Document.Date >= query.StartDate && x.Document.Date < query.EndDate)
                .SelectMany(x => x.Summary, (salesBill, item) => new { Document = salesBill, Summary = item })
                .Select(x => new CloseSalesReportItem
                {
                    Type = "Sales Bill",
                    CreatedDate = x.Document.Audit.CreatedDate,
                    UpdatedDate = x.Document.Audit.UpdatedDate,

                    TotalValue = x.Document.Currency.Total,
                    DocumentId = x.Document.DocumentId,
                    DocumentDate = x.Document.Document.Date,
                    CustomerName = x.Document.Customer != null ? x.Document.Customer.Name : "(Retail)",
                    SalesPersonName = x.Document.SalesPersonName,
                    SummaryItemName = x.Summary.Name,
                    SummaryItemAmount = x.Summary.Amount,
                    SummaryItemValue = x.Summary.Total,
                    Closed = x.Document.Status == SalesBillStatus.Paid
                }).ToList();

            // Cash bills are tested on their own document date. Each closed bill in range
            // contributes one row per summary item.
            var CashBillsSum = CashBills
                .Where(x => x.Status == CashBillStatus.Closed && x.Summary != null && x.Document.Date >= query.StartDate && x.Document.Date < query.EndDate)
                .SelectMany(x => x.Summary, (cashBill, item) => new { Document = cashBill, Summary = item })
                .Select(x => new CloseSalesReportItem
                {
                    Type = "Cash Bill",
                    PaymentValue = string.Join(",", x.Document.CashBillReceipts.Select
                    (y => y.PaymentMethodName + ":" + y.UnitValue.ToString("f2")).ToArray()),
                    CreatedDate = x.Document.Audit.CreatedDate,
                    UpdatedDate = x.Document.Audit.UpdatedDate,

                    TotalValue = x.Document.Currency.Total,
                    DocumentId = x.Document.DocumentId,
                    DocumentDate = x.Document.Document.Date,
                    CustomerName = x.Document.CustomerName,
                    SalesPersonName = x.Document.SalesPersonName,
                    SummaryItemName = x.Summary.Name,
                    SummaryItemAmount = x.Summary.Amount,
                    SummaryItemValue = x.Summary.Total,
                    Closed = x.Document.Status == CashBillStatus.Closed
                }).ToList();


            // The order matches GetCollection: invoice rows, then sales bill rows, then cash bill
            // rows.
            List<CloseSalesReportItem> list = new List<CloseSalesReportItem>();
            list.AddRange(InvoicesSum);
            list.AddRange(OrdersSum);
            list.AddRange(CashBillsSum);

            // The result is not paged. TotalItems equals the number of rows returned, and PageSize
            // is 0 whatever the query model asked for.
            return new ResultSet<CloseSalesReportItem>()
            {
                List = list,
                TotalItems = list.Count,
                PageSize = 0
            };
        }

        public CloseSalesReportItem Submit(CloseSalesReportItem model)
        {
            throw new NotImplementedException();
        }
    }
}
