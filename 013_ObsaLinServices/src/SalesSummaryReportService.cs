/*
 * Builds a flat sales summary report by loading invoices, sales bills, cash bills, credit notes
 * and sales orders through injected services, then turning every summary line of each document
 * into one SalesSummaryReportItem row. GetCollection narrows the loads with a query string. Query
 * loads everything and keeps only documents whose date falls inside the requested range. Both
 * paths map document headers with AutoMapper, flag canceled documents, negate credit-note figures
 * and write cash bill and sales order receipts as text. Sales order rows are appended only when
 * the CRM report setting enables them.
 */
namespace ObsaLin.Services
{
    using AutoMapper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel.Design;
    using System.Data;
    using Microsoft.Practices.Unity;
    using Grassland.Enterprise.Domain;
    using Grassland.Services;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;
    using System.Linq.Expressions;

    public partial class SalesSummaryReportService:IServiceBase<SalesSummaryReportItem>
    {
        /// <summary>
        /// Unity fills these [Dependency] properties after construction, so every data source below
        /// must be registered in the container before GetCollection or Query is called. The class
        /// keeps no other state between calls.
        /// </summary>
        [Dependency]
        public InvoiceService Invoices {
            get;
            set;
        }

        [Dependency]
        public CreditNoteService CreditNotes {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<SalesBill> SalesBills {
            get;
            set;
        }
        [Dependency]
        public IServiceBase<CashBill> CashBills {
            get;
            set;
        }
        [Dependency]
        public IServiceBase<SalesOrder> SalesOrders {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<PaymentMethod> PaymentMethods {
            get;
            set;
        }

        /// <summary>
        /// Supplies the CRMConfiguration whose Report.SalesSummaryIncludesSalesOrder flag decides
        /// whether sales order rows reach the result.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager {
            get;
            set;
        }



        /// <summary>
        /// Returns one row per summary line of every matching document, fully materialised into a
        /// list, so the whole report is held in memory at once. A null query is passed straight
        /// through to each service.
        /// </summary>
        public IEnumerable<SalesSummaryReportItem> GetCollection(string query = null, string[] includes = null)
        {
            // Load Payment Method beforehand
            PaymentMethods.GetCollection();

            List<SalesSummaryReportItem> result = new List<SalesSummaryReportItem>();
            string invoiceQuery = query;
            // Finds the branch clause so it can be cut from the query used by every source except
            // sales bills. A null query yields -1, which skips the trimming.
            int branchIdIndex = query == null ? -1 : query.IndexOf("AND (it.BranchId");
            // Only a match after position zero trims. A query that starts with the branch clause,
            // or has none, is used unchanged for all sources.
            if (branchIdIndex > 0)
            {
                // Keeps the text up to the character before the clause, which also drops that
                // separator. For "it.Total > 0 AND (it.BranchId = 3)" the index is 13 and the
                // result is "it.Total > 0".
                invoiceQuery = query.Substring(0, branchIdIndex - 1);
            }

            var invoices = Invoices.GetCollection(invoiceQuery);
            // Only sales bills receive the untrimmed query, so they are the only source still
            // narrowed by the branch clause. They also take the caller's includes.
            var salesBills = SalesBills.GetCollection(query, includes);
            // Receipts and their payment methods are included because the row builder below joins
            // every receipt into PaymentValue.
            var cashBills = CashBills.GetCollection(invoiceQuery, new string[] { "CashBillReceipts.PaymentMethod" });
            var creditNotes = CreditNotes.GetCollection(invoiceQuery);
            var salesOrders = SalesOrders.GetCollection(invoiceQuery, new string[] { "SalesOrderReceipts.PaymentMethod" });

            //------------------
            // By Invoices
            //------------------

            var invoiceSummaries = invoices.Where(x => x.Summary != null).SelectMany(x => x.Summary, (invoice, item) => new { Document = invoice, Summary = item }).Select(x =>
                {
                    // AutoMapper copies the document header fields into a fresh row. Each summary
                    // line of the same document gets its own row carrying that same header. A
                    // document with a null or empty Summary produces no rows.
                    var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                    r.Canceled = (x.Document.Status == InvoiceStatus.Canceled);
                    r.SummaryItemName = x.Summary.Name;
                    // A missing amount or total becomes 0 rather than null.
                    r.SummaryItemAmount = x.Summary.Amount.GetValueOrDefault();
                    r.SummaryItemValue = x.Summary.Total.GetValueOrDefault();
                    return r;
                }
                ).ToList();

            //------------------
            // By SalesBills
            //------------------
            var salesBillSummaries = salesBills.Where(x => x.Summary != null).SelectMany(x => x.Summary, (salesBill, item) => new { Document = salesBill, Summary = item }).Select(x =>
            {
                var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                // Sales bills count as canceled when their status is Void, unlike the other
                // document types, which test for Canceled.
                r.Canceled = (x.Document.Status == SalesBillStatus.Void);
                r.SummaryItemName = x.Summary.Name;
                r.SummaryItemAmount = x.Summary.Amount.GetValueOrDefault();
                r.SummaryItemValue = x.Summary.Total.GetValueOrDefault();
                return r;
            }
            ).ToList();

            //------------------
            // By SCash Bills
            //------------------
            var cashBillSummaries = cashBills.Where(x => x.Summary != null).SelectMany(x => x.Summary, (cashBill, item) => new { Document = cashBill, Summary = item }).Select(x =>
            {
                var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                // Lists every receipt as name:value with two decimals, separated by commas.
                // Receipts Cash 10.5 and Card 20 give "Cash:10.50,Card:20.00", with the decimal
                // separator following the current culture. Every row of the same cash bill repeats
                // this string.
                r.PaymentValue = string.Join(",", x.Document.CashBillReceipts.Select(y => $"{y.PaymentMethodName}:{y.UnitValue.ToString("f2")}").ToArray());
                r.Canceled = (x.Document.Status == CashBillStatus.Canceled);
                r.SummaryItemName = x.Summary.Name;
                r.SummaryItemAmount = x.Summary.Amount.GetValueOrDefault();
                r.SummaryItemValue = x.Summary.Total.GetValueOrDefault();
                return r;
            }
            ).ToList();

            //------------------
            // By Credit Notes
            //------------------
            var creditNoteSummaries = creditNotes.Where(x => x.Summary != null).SelectMany(x => x.Summary, (creditNote, item) => new { Document = creditNote, Summary = item }).Select(x =>
            {
                var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                r.Canceled = (x.Document.Status == CreditNoteStatus.Canceled);
                r.SummaryItemName = x.Summary.Name;
                // Credit notes reduce sales, so both figures are negated. A line with Amount 3 and
                // Total 150 becomes -3 and -150, which lets the report sum all rows directly.
                r.SummaryItemAmount = -x.Summary.Amount.GetValueOrDefault();
                r.SummaryItemValue = -x.Summary.Total.GetValueOrDefault();
                return r;
            }
            ).ToList();

            //------------------
            // By Sales Order
            //------------------
            var salesOrderSummaries = salesOrders.Where(x => x.Summary != null).SelectMany(x => x.Summary, (salesOrder, item) => new { Document = salesOrder, Summary = item }).Select(x =>
            {
                var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                r.Canceled = (x.Document.Status == SalesOrderStatus.Canceled);
                r.SummaryItemName = x.Summary.Name;
                r.SummaryItemAmount = x.Summary.Amount.GetValueOrDefault();
                r.SummaryItemValue = x.Summary.Total.GetValueOrDefault();
                // Uses the same receipt text format as cash bills, built from the sales order
                // receipts.
                r.PaymentValue = string.Join(",", x.Document.SalesOrderReceipts.Select(y => $"{y.PaymentMethodName}:{y.UnitValue.ToString("f2")}").ToArray());
                return r;
            }
            ).ToList();

            // Rows are appended grouped by source: invoices, sales bills, cash bills, credit
            // notes, then sales orders if enabled. No sorting is applied.
            result.AddRange(invoiceSummaries);
            result.AddRange(salesBillSummaries);
            result.AddRange(cashBillSummaries);
            result.AddRange(creditNoteSummaries);

            // Sales order rows are always built above but are only added when this setting is
            // true; otherwise they are discarded.
            if (ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.Report.SalesSummaryIncludesSalesOrder))
            {
                result.AddRange(salesOrderSummaries);
            }
            return result;
        }

        public void Delete(SalesSummaryReportItem item)
        {
            throw new NotImplementedException();
        }

        public SalesSummaryReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public SalesSummaryReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Loads every document of each type without a query string and filters by date in memory.
        /// Only StartDate and EndDate of the query model are read, and all rows come back in one
        /// result set.
        /// </summary>
        public Grassland.Foundation.DTO.IResultSet<SalesSummaryReportItem> Query(Grassland.Foundation.DTO.QueryModel query)
        {

            // Load Payment Method beforehand
            PaymentMethods.GetCollection();

            var result =new List<SalesSummaryReportItem>();

            var invoices = Invoices.GetCollection();
            var salesBills = SalesBills.GetCollection();
            var cashBills = CashBills.GetCollection(includes:new string[]{"CashBillReceipts.PaymentMethod"});
            var creditNotes = CreditNotes.GetCollection();
            var salesOrders = SalesOrders.GetCollection(includes: new string[] { "SalesOrderReceipts.PaymentMethod" });

            //------------------
            // By Invoices
            //------------------

            var invoiceSummaries = invoices
                .Where(x => x.Summary != null && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date >= query.StartDate && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date < query.EndDate)
                .SelectMany(x =>
                x.Summary, (invoice, item) => new { Document = invoice, Summary = item }).Select(x =>
                    {
                        // A document reaches this point only if it has a Summary and its header
                        // date lies in the half-open range from StartDate inclusive to EndDate
                        // exclusive. A document dated exactly at EndDate is left out, so
                        // back-to-back ranges never share a document. The cast to
                        // GrasslandDocumentable exposes that date.
                        var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                        r.Canceled = (x.Document.Status == InvoiceStatus.Canceled);
                        r.SummaryItemName = x.Summary.Name;
                        r.SummaryItemAmount = x.Summary.Amount.GetValueOrDefault();
                        r.SummaryItemValue = x.Summary.Total.GetValueOrDefault();
                        return r;
                    }
                    ).ToList();

            //------------------
            // By SalesBills
            //------------------
            var salesBillSummaries = salesBills
                .Where(x => x.Summary != null && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date >= query.StartDate && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date < query.EndDate)
                .SelectMany(x => x.Summary, (salesBill, item) => new { Document = salesBill, Summary = item }).Select(x =>
            {
                var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                r.Canceled = (x.Document.Status == SalesBillStatus.Void);
                r.SummaryItemName = x.Summary.Name;
                r.SummaryItemAmount = x.Summary.Amount.GetValueOrDefault();
                r.SummaryItemValue = x.Summary.Total.GetValueOrDefault();
                return r;
            }
            ).ToList();

            //------------------
            // By SCash Bills
            //------------------
            var cashBillSummaries = cashBills
                .Where(x => x.Summary != null && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date >= query.StartDate && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date < query.EndDate)
                .SelectMany(x => x.Summary, (cashBill, item) => new { Document = cashBill, Summary = item }).Select(x =>
            {
                var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                // Receipts were loaded with their payment methods, so each one can be written as
                // name:value with two decimals.
                r.PaymentValue = string.Join(",", x.Document.CashBillReceipts.Select(y => $"{y.PaymentMethodName}:{y.UnitValue.ToString("f2")}").ToArray());
                r.Canceled = (x.Document.Status == CashBillStatus.Canceled);
                r.SummaryItemName = x.Summary.Name;
                r.SummaryItemAmount = x.Summary.Amount.GetValueOrDefault();
                r.SummaryItemValue = x.Summary.Total.GetValueOrDefault();
                return r;
            }
            ).ToList();

            //------------------
            // By Credit Notes
            //------------------
            var creditNoteSummaries = creditNotes
                .Where(x => x.Summary != null && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date >= query.StartDate && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date < query.EndDate)
                .SelectMany(x => x.Summary, (creditNote, item) => 
                new { Document = creditNote, Summary = item }).Select(x =>
            {
                var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                r.Canceled = (x.Document.Status == CreditNoteStatus.Canceled);
                r.SummaryItemName = x.Summary.Name;
                // Negated as in GetCollection, so credit notes subtract from the totals.
                r.SummaryItemAmount = -x.Summary.Amount.GetValueOrDefault();
                r.SummaryItemValue = -x.Summary.Total.GetValueOrDefault();
                return r;
            }
            ).ToList();

            //------------------
            // By Sales Order
            //------------------

            var salesOrderSummaries = salesOrders
                .Where(x => x.Summary != null && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date >= query.StartDate && ((Grassland.Domain.GrasslandDocumentable)x).Document.Date < query.EndDate)
                .SelectMany(x => x.Summary, (salesOrder, item) => new { Document = salesOrder, Summary = item }).Select(x =>
            {
                var r = Mapper.Map<SalesSummaryReportItem>(x.Document);
                r.Canceled = (x.Document.Status == SalesOrderStatus.Canceled);
                r.SummaryItemName = x.Summary.Name;
                r.SummaryItemAmount = x.Summary.Amount.GetValueOrDefault();
                r.SummaryItemValue = x.Summary.Total.GetValueOrDefault();
                r.PaymentValue = string.Join(",", x.Document.SalesOrderReceipts.Select(y => $"{y.PaymentMethodName}:{y.UnitValue.ToString("f2")}").ToArray());
                return r;
            }
            ).ToList();

            // Here sales order rows are added first, before invoices, so the row order differs
            // from GetCollection.
            if(ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.Report.SalesSummaryIncludesSalesOrder))
            {
                result.AddRange(salesOrderSummaries);
            }

            result.AddRange(invoiceSummaries);
            result.AddRange(salesBillSummaries);
            result.AddRange(cashBillSummaries);
            result.AddRange(creditNoteSummaries);


            // TotalItems equals the row count and PageSize is 0, so the full list is returned as a
            // single unpaged set.
            return new Grassland.Foundation.DTO.ResultSet<SalesSummaryReportItem>() { List = result, TotalItems = result.Count, PageSize = 0 };

        }

        public SalesSummaryReportItem Submit(SalesSummaryReportItem model)
        {
            throw new NotImplementedException();
        }
    }
}
