/*
 * Builds a sales item inquiry report for a date range by loading invoices, cash bills, sales bills
 * and credit notes through injected services. It flattens each document's lines into
 * ItemInquiryReportItem rows and merges them into one list. Query is the only interface member
 * that returns data, and it does so through GetReport. Every other member throws
 * NotSupportedException. The services are property-injected by Unity, so the class must be
 * resolved from the container before GetReport can query them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using ObsaLin.Common;

namespace ObsaLin.Services
{
    public class ItemInquiryReportService : IServiceBase<ItemInquiryReportItem>,ICollectionService<ItemInquiryReportItem>, IDeleteService<ItemInquiryReportItem>
    {
        /// <summary>
        /// Unity sets these properties only when the instance is resolved from the container; a
        /// directly constructed instance leaves them null.
        /// </summary>
        [Dependency]
        public InvoiceService Invoices { get; set; }
         
        [Dependency]
        public ProductService Products { get; set; }

        [Dependency]
        public IServiceBase<SalesBill> SalesBills { get; set; }

        [Dependency]
        public IServiceBase<CashBill> CashBills { get; set; }

        [Dependency]
        public CreditNoteService CreditNotes { get; set; }

        public IEnumerable<ItemInquiryReportItem> GetReport(DateTime start, DateTime end)
        {
            var reportItems = new List<ItemInquiryReportItem>();
            // The range is written into the query text at minute precision, so seconds in start
            // and end are dropped and both ends of BETWEEN are inclusive.
            string invoiceQuery = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " +
                 DocumentStatusQuery.GenerateNot(InvoiceStatus.Canceled), start, end);
            IEnumerable<Invoice> invoices = Invoices.GetCollection(invoiceQuery, new string[] { "InvoiceLines " });
            // Credit notes are filtered by their audit creation date, not their document date.
            // Drafts are excluded as well as cancelled notes.
            string creditNoteQuery = string.Format("it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}' AND " +
                DocumentStatusQuery.GenerateNot(CreditNoteStatus.Draft, CreditNoteStatus.Canceled), start, end);
            IEnumerable<CreditNote> creditNotes = CreditNotes.GetCollection(creditNoteQuery, new string[] { "CreditNoteLines" }).ToList();
            var queryString = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " +
                DocumentStatusQuery.GenerateNot(SalesBillStatus.Void), start, end);
            // Loading each line's Product lets the sales bill rows read item code, name and unit
            // without further queries.
            var salesBills = SalesBills.GetCollection(queryString, new[] {"SalesBillLines.Product"});
            var cashQuery = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " +
                 DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled), start, end);
            var cashBills = CashBills.GetCollection(cashQuery, new string[] {"CashBillLines.Product"});

            // The projection is deferred and runs only at the ToList call below. With UnitValue 10
            // and a foreign currency at rate 3.5, UnitPrice is 35; when ForeignCurrencyId is 0 it
            // stays 10. A null quantity or value becomes 0.
            IEnumerable <ItemInquiryReportItem> itemInvoices = invoices.SelectMany(x => x.InvoiceLines.Select(invoiceLine => new ItemInquiryReportItem
            {
                DocId = x.Id,
                DocumentId = x.DocumentId,
                Date = x.Date,
                CustomerName = x.CustomerName,
                Item = invoiceLine.Item,
                Description = invoiceLine.Description,
                Quantity = invoiceLine.Quantity ?? 0,
                Unit = invoiceLine.Unit,
                UnitPrice = (invoiceLine.UnitValue ?? 0) * (x.Currency.ForeignCurrencyId != 0 ? x.Currency.Rate : 1),
                SalesPersonId = x.SalesPersonId,
                SalesPerson = x.SalesPersonName,
                CurrentQuantity = invoiceLine.CurrentQuantity
            }));

            // Cash bill lines are mapped the same way as invoice lines, including the currency
            // conversion and the null-to-zero defaults.
            var itemCashbills = cashBills.SelectMany(
                    x =>x.CashBillLines .Select(
                        cashBillLine =>
                            new ItemInquiryReportItem
                            {
                                DocId = x.Id,
                                DocumentId = x.DocumentId,
                                Date = x.Date,
                                CustomerName = x.CustomerName,
                                Item = cashBillLine.Item,
                                Description = cashBillLine.Description,
                                Quantity = cashBillLine.Quantity ?? 0,
                                Unit = cashBillLine.Unit,
               UnitPrice = (cashBillLine.UnitValue ?? 0) * (x.Currency.ForeignCurrencyId != 0 ? x.Currency.Rate : 1),
                                SalesPersonId = x.SalesPersonId,
                                SalesPerson = x.SalesPersonName,
                                CurrentQuantity = cashBillLine.CurrentQuantity
                            }));

            var itemSalesbills =
                salesBills.SelectMany(x => x.SalesBillLines.Select(salesBillLine =>
                {
                    // Spreads the line's PriceAdjust over its units. With PriceAdjust -6, Quantity
                    // 3 and UnitPrice 20, rebateMoney is -2 and the row's UnitPrice is 18.
                    decimal rebateMoney = 0;
                    if (salesBillLine.Quantity != 0)
                    {
                        rebateMoney = ((salesBillLine.PriceAdjust ?? 0) / (decimal)salesBillLine.Quantity);
                    }
                    else
                    {
                        // For a zero-quantity line with a nonzero adjustment, the whole adjustment
                        // goes into the unit price and the quantity is treated as 1. A
                        // zero-quantity line without an adjustment keeps quantity 0 and no rebate.
                        if ((salesBillLine.PriceAdjust ?? 0) != 0)
                        {
                            rebateMoney = salesBillLine.PriceAdjust ?? 0;
                            // This assigns to the loaded sales bill line itself, not only to the
                            // report row.
                            salesBillLine.Quantity = 1;    
                        }
                    }
                    // Sales bills have no customer, so a fixed label is used. When Product is
                    // null, the item and unit are empty and the description starts with a space.
                    return new ItemInquiryReportItem
                    {
                        DocId = x.Id,
                        DocumentId = x.DocumentId,
                        Date = x.Date,
                        CustomerName = "Retail (POS)",
                        Item = salesBillLine.Product != null ? salesBillLine.Product.ItemCode : string.Empty,
                        Description = (salesBillLine.Product != null ? salesBillLine.Product.Name : string.Empty) +
                                      " " + salesBillLine.DescriptionExtra,
                        Quantity = salesBillLine.Quantity,
                        Unit = salesBillLine.Product != null ? salesBillLine.Product.TypicalUnit : string.Empty,
                        UnitPrice = salesBillLine.UnitPrice + rebateMoney,
                        SalesPersonId = x.SalesPersonId,
                        SalesPerson = x.SalesPersonName
                    };
                }));
            // Quantity is negated so that returned items reduce totals when rows are summed.
            // CurrentQuantity is left unset for credit notes.
            var itemCreditNotes = creditNotes.SelectMany(x => x.CreditNoteLines.Select(creditNoteLine =>
                new ItemInquiryReportItem
                {
                    DocId = x.Id,
                    DocumentId = x.DocumentId,
                    Date = x.Date,
                    CustomerName = x.CustomerName,
                    Item = creditNoteLine.Item,
                    Description = creditNoteLine.Description,
                    Quantity = -(creditNoteLine.Quantity ?? 0),
                    Unit = creditNoteLine.Unit,
             UnitPrice = (creditNoteLine.UnitValue ?? 0) * (x.Currency.ForeignCurrencyId != 0 ? x.Currency.Rate : 1),
                    SalesPersonId = x.SalesPersonId,
                    SalesPerson = x.SalesPersonName
                }));
            // Union drops rows that compare equal under ItemInquiryReportItem's equality. The
            // remaining rows are ordered invoices, sales bills, credit notes, then cash bills.
            var list = itemInvoices.Union(itemSalesbills).Union(itemCreditNotes).Union(itemCashbills).ToList();
            reportItems.AddRange(list);
            return reportItems;
        }

        /// <summary>
        /// The report is computed on each request, so single-item lookup is not available.
        /// </summary>
        public ItemInquiryReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public ItemInquiryReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only StartDate and EndDate from the query model are used, and the full report is
        /// returned as one list without paging.
        /// </summary>
        public IResultSet<ItemInquiryReportItem> Query(QueryModel query)
        {
           
            var lists= GetReport(query.StartDate, query.EndDate);
            return new ResultSet<ItemInquiryReportItem>()
            {
                List = lists,
            };


        }

        /// <summary>
        /// Report rows are derived from documents and cannot be saved.
        /// </summary>
        public ItemInquiryReportItem Submit(ItemInquiryReportItem model)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Callers must use Query instead, since a free-form query string is not supported here.
        /// </summary>
        public IEnumerable<ItemInquiryReportItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Rows cannot be deleted because they are not stored.
        /// </summary>
        public void Delete(ItemInquiryReportItem item)
        {
            throw new NotSupportedException();
        }
    }
}
