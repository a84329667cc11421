/*
 * Builds a flat sales report for a date range by loading invoices, credit notes, sales bills and
 * cash bills through injected services. Each document line becomes one InventorySalesReportItem,
 * and the four lists are merged into one. Product data is looked up per line, and two
 * configuration flags, read once per call, switch sales person per item and commission on for
 * sales bill rows. The [Dependency] properties are filled by Unity property injection and must be
 * set before GetReport runs. GetReport and Query are the only members that do work; the other
 * interface members throw NotSupportedException.
 */
using AutoMapper;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ObsaLin.Services
{
    /// <summary>
    /// Read-only report service: it implements the generic service interfaces so it can be resolved
    /// like an entity service, but only querying works.
    /// </summary>
    public class InventorySalesReportService : IServiceBase<InventorySalesReportItem>, ICollectionService<InventorySalesReportItem>, IDeleteService<InventorySalesReportItem>
    {
        /// <summary>
        /// Unity sets each [Dependency] property after construction, so none of them is available
        /// inside a constructor.
        /// </summary>
        [Dependency]
        public InvoiceService Invoices { get; set; }

        [Dependency]
        public CreditNoteService CreditNotes { get; set; }

        [Dependency]
        public IServiceBase<CashBill> CashBills { get; set; }

        [Dependency]
        public ProductService Products { get; set; }

        [Dependency]
        public IServiceBase<SalesBill> SalesBills { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Runs four filtered loads, maps every line of every document to a report item, and
        /// concatenates the mapped items, dropping duplicates. Both dates are formatted to the
        /// minute, so seconds are cut off: a start of 10:30:20 becomes 10:30 and admits a document
        /// dated 10:30:05. BETWEEN includes both ends.
        /// </summary>
        public IEnumerable<InventorySalesReportItem> GetReport(DateTime start, DateTime end)
        {
            var result = new List<InventorySalesReportItem>();
            // Invoices are matched on their document date, and canceled ones are left out.
            string invoiceQuery = string.Format(
    "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND "
    + DocumentStatusQuery.GenerateNot(InvoiceStatus.Canceled), start, end);

            // The include path loads the lines together with their products, so the mapping below
            // can walk invoiceLine.Invoice and the line data without further loads.
            IEnumerable<Invoice> invoices = Invoices.GetCollection(invoiceQuery, new[] { "InvoiceLines.Product" });

            // Credit notes are matched on their audit creation date, not on the document date, and
            // both drafts and canceled notes are excluded.
            string creditNoteQuery = string.Format(
                "it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}' AND "
                + DocumentStatusQuery.GenerateNot(CreditNoteStatus.Draft, CreditNoteStatus.Canceled), start, end);
            var creditNotes = CreditNotes.GetCollection(creditNoteQuery, new[] { "CreditNoteLines" }).ToList();
            string salesBillQuery = string.Format(
                "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND "
                + DocumentStatusQuery.GenerateNot(SalesBillStatus.Void), start, end);
            // SalesBillLines.SalesPerson is included because the per-item sales person override
            // below reads it.
            IEnumerable<SalesBill> salesBills = SalesBills.GetCollection(salesBillQuery, new[] { "SalesBillLines.Product", "SalesBillLines.SalesPerson" });
            string cashBillQuery = string.Format(
    "(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND "
    + DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled), start, end);
            IEnumerable<CashBill> cashBills = CashBills.GetCollection(cashBillQuery, new[] { "CashBillLines.Product" });
            // Both flags are read once here and captured by the sales bill lambda, so a
            // configuration change during the call does not affect it.
            var salesPersonPerItem = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.EnableSalesPersonPerItem);
            var commission = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.Commission.Enable);
            // From Invoice
            IEnumerable<InventorySalesReportItem> query = invoices
                .SelectMany(invoice => invoice.InvoiceLines)
                .GroupBy(invoiceLine => invoiceLine.ProductId)
                .SelectMany(@group => @group, (@group, invoiceLine) =>
                {
                    // GroupBy followed by SelectMany over the group flattens back to one item per
                    // line. The key only drives the product lookup, and the rows come out ordered
                    // by product in first-seen order. Lines with no ProductId share the null key.
                    // Nothing runs until the Union below is enumerated.
                    var x = new InventorySalesReportItem
                    {
                        ItemId = invoiceLine.ProductId.HasValue ? invoiceLine.ProductId.Value : 0,
                        ItemCode = invoiceLine.Item,
                        Description = invoiceLine.Description,
                        DocumentId = invoiceLine.Invoice.DocumentId,
                        Date = invoiceLine.Invoice.Date,
                        CustomerName = invoiceLine.Invoice.CustomerName,
                        Unit = invoiceLine.Unit,
                        UnitPrice = invoiceLine.UnitValue.GetValueOrDefault() *
                                    (invoiceLine.Invoice.Currency.ForeignCurrencyId != 0 ? invoiceLine.Invoice.Currency.Rate : 1),
                        QuantityInvoiced = invoiceLine.Quantity.GetValueOrDefault(),
                        SalesPerson = invoiceLine.Invoice.SalesPersonName,
                        SalesPersonId = invoiceLine.Invoice.SalesPersonId,
                        BranchId = invoiceLine.Invoice.BranchId,
                    };
                    // Invoice lines without a product keep ItemId 0 and the line's own text, as
                    // the other three sources' lines do.
                    if (@group.Key.HasValue)
                    {
                        // One lookup per line, not per group, by the id as a string. The product's
                        // code and description replace the line's own text.
                        Product product = Products.GetItem(@group.Key.Value.ToString(), null);
                        x.ItemCode = product.ItemCode;
                        x.Description = product.Description;
                        x.ProductType = product.Type;
                        // The flags are tested independently: a product that is both Service and
                        // Physical gets both totals, and one that is neither leaves both at their
                        // defaults. For example, quantity 3 at converted price 15 gives 45.
                        if (x.ProductType.HasFlag(ProductType.Service))
                        {
                            x.TotalService = x.QuantityInvoiced * (double)x.UnitPrice;
                        }
                        if (x.ProductType.HasFlag(ProductType.Physical))
                        {
                            x.TotalPhysical = x.QuantityInvoiced * (double)x.UnitPrice;
                        }
                    }
                    return x;
                });

            IEnumerable<InventorySalesReportItem> query2 = salesBills
                .SelectMany(salesBill => salesBill.SalesBillLines)
                .GroupBy(salesBillLine => salesBillLine.ProductId)
                .SelectMany(@group => @group, (@group, salesBillLine) =>
                {
                    // Retail rows get the fixed customer name "(Retail)". Without a product,
                    // ItemCode and Unit are empty and the description falls back to
                    // DescriptionExtra.
                    var x = new InventorySalesReportItem
                    {
                        ItemId = salesBillLine.ProductId.HasValue ? salesBillLine.ProductId.Value : 0,
                        ItemCode = salesBillLine.Product != null ? salesBillLine.Product.ItemCode : string.Empty,
                        Description = salesBillLine.Product != null ? salesBillLine.Product.Name : salesBillLine.DescriptionExtra,
                        DocumentId = salesBillLine.SalesBill.DocumentId,
                        Date = salesBillLine.SalesBill.Date,
                        CustomerName = "(Retail)",
                        Unit = salesBillLine.Product != null ? salesBillLine.Product.TypicalUnit : string.Empty,
                        UnitPrice = salesBillLine.UnitPrice,
                        QuantityInvoiced = salesBillLine.Quantity,
                        SalesPerson = salesBillLine.SalesBill.SalesPersonName,
                        SalesPersonId = salesBillLine.SalesBill.SalesPersonId,
                        BranchId = salesBillLine.SalesBill.BranchId
                    };
                    // When the flag is on, the line's own sales person replaces the bill header's
                    // name and id.
                    if (salesPersonPerItem && salesBillLine.SalesPerson != null)
                    {
                        x.SalesPerson = salesBillLine.SalesPerson.Name;
                        x.SalesPersonId = salesBillLine.SalesPerson.Id;
                    }
                    // Commission is computed before PriceAdjust, so it uses the unadjusted price.
                    // Absolute means an amount per unit: rate 2, quantity 5 gives 10. Otherwise
                    // the rate is a percentage of line value: quantity 5, price 20, rate 10 gives
                    // 10.
                    if (commission && salesBillLine.Product != null)
                    {
                        double rate = salesBillLine.Product.Dynamic.GetProperty<double>("CommissionRate");
                        bool absolute = salesBillLine.Product.Dynamic.GetProperty<bool>("CommissionAbsolute");
                        x.CommissionRate = absolute
                            ? (decimal)rate * (decimal)x.QuantityInvoiced
                            : (decimal)x.QuantityInvoiced * x.UnitPrice * (decimal)rate / 100M;
                    }
                    // The adjustment is a line total spread over the quantity. For example, price
                    // 20, quantity 4 and an adjustment of -8 give a price of 18.
                    if (salesBillLine.PriceAdjust.HasValue)
                    {
                        if (x.QuantityInvoiced != 0d)
                        {
                            x.UnitPrice += salesBillLine.PriceAdjust.Value / (decimal)x.QuantityInvoiced;
                        }
                        else
                        {
                            // With zero quantity the adjustment cannot be spread, so the row
                            // becomes a single unit priced at the adjustment.
                            x.QuantityInvoiced = 1d;
                            x.UnitPrice = salesBillLine.PriceAdjust.Value;
                        }
                    }
                    // For continuous products the line total is kept and re-expressed per
                    // continuous unit. For example, price 18 and quantity 4 give a total of 72;
                    // with a continuous quantity of 2.5 the price becomes 28.8 and the quantity
                    // 2.5. A zero continuous quantity leaves the row unchanged.
                    if (salesBillLine.Product != null && salesBillLine.Product.Type.HasFlag(ProductType.Continuous))
                    {
                        double continuousQuantity = salesBillLine.Dynamic.GetProperty<double>("ContinuousQuantity");
                        if (continuousQuantity != 0d)
                        {
                            decimal total = x.UnitPrice * (decimal)x.QuantityInvoiced;
                            x.UnitPrice = total / (decimal)continuousQuantity;
                            x.QuantityInvoiced = continuousQuantity;
                        }
                    }
                    if (@group.Key.HasValue)
                    {
                        // Runs after the price and quantity adjustments, so the totals use the
                        // final values. Only sales bill rows also get Name, and Description is
                        // overwritten with the product's description.
                        Product product = Products.GetItem(@group.Key.Value.ToString(), null);
                        x.ItemCode = product.ItemCode;
                        x.Description = product.Description;
                        x.Name = product.Name;
                        x.ProductType = product.Type;
                        if (x.ProductType.HasFlag(ProductType.Service))
                        {
                            x.TotalService = x.QuantityInvoiced * (double)x.UnitPrice;
                        }
                        if (x.ProductType.HasFlag(ProductType.Physical))
                        {
                            x.TotalPhysical = x.QuantityInvoiced * (double)x.UnitPrice;
                        }
                    }
                    return x;
                });

            IEnumerable<InventorySalesReportItem> query3 = cashBills
                .SelectMany(cashBill => cashBill.CashBillLines)
                .GroupBy(cashBillLine => cashBillLine.ProductId)
                .SelectMany(@group => @group, (@group, cashBillLine) =>
                {
                    // Mapped like invoice lines: the unit value is multiplied by the bill's
                    // currency rate when a foreign currency is set, for example 10 at rate 1.5
                    // gives 15, and a missing value or quantity counts as 0.
                    var x = new InventorySalesReportItem
                    {
                        ItemId = cashBillLine.ProductId.HasValue ? cashBillLine.ProductId.Value : 0,
                        ItemCode = cashBillLine.Item,
                        Description = cashBillLine.Description,
                        DocumentId = cashBillLine.CashBill.DocumentId,
                        Date = cashBillLine.CashBill.Date,
                        CustomerName = cashBillLine.CashBill.CustomerName,
                        Unit = cashBillLine.Unit,
                        UnitPrice = cashBillLine.UnitValue.GetValueOrDefault() * (cashBillLine.CashBill.Currency.ForeignCurrencyId != 0 ? cashBillLine.CashBill.Currency.Rate : 1),
                        QuantityInvoiced = cashBillLine.Quantity.GetValueOrDefault(),
                        SalesPerson = cashBillLine.CashBill.SalesPersonName,
                        SalesPersonId = cashBillLine.CashBill.SalesPersonId,
                        BranchId = cashBillLine.CashBill.BranchId
                    };
                    if (@group.Key.HasValue)
                    {
                        Product product = Products.GetItem(@group.Key.Value.ToString(), null);
                        x.ItemCode = product.ItemCode;
                        x.Description = product.Description;
                        x.ProductType = product.Type;
                        if (x.ProductType.HasFlag(ProductType.Service))
                        {
                            x.TotalService = x.QuantityInvoiced * (double)x.UnitPrice;
                        }
                        if (x.ProductType.HasFlag(ProductType.Physical))
                        {
                            x.TotalPhysical = x.QuantityInvoiced * (double)x.UnitPrice;
                        }
                    }
                    return x;
                });

            IEnumerable<InventorySalesReportItem> query4 = creditNotes
                .SelectMany(creditNote => creditNote.CreditNoteLines)
                .GroupBy(creditNoteLine => creditNoteLine.ProductId)
                .SelectMany(@group => @group, (@group, creditNoteLine) =>
                {
                    // The quantity is negated so returns subtract from sales. Quantity 2 at price
                    // 15 gives -2, and the product totals become -30.
                    var x = new InventorySalesReportItem
                    {
                        ItemId = creditNoteLine.ProductId.HasValue ? creditNoteLine.ProductId.Value : 0,
                        ItemCode = creditNoteLine.Item,
                        Description = creditNoteLine.Description,
                        DocumentId = creditNoteLine.CreditNote.DocumentId,
                        Date = creditNoteLine.CreditNote.Date,
                        CustomerName = creditNoteLine.CreditNote.CustomerName,
                        Unit = creditNoteLine.Unit,
                        UnitPrice = creditNoteLine.UnitValue.GetValueOrDefault() * (creditNoteLine.CreditNote.Currency.ForeignCurrencyId != 0 ? creditNoteLine.CreditNote.Currency.Rate : 1),
                        QuantityInvoiced = -creditNoteLine.Quantity.GetValueOrDefault(),
                        SalesPerson = creditNoteLine.CreditNote.SalesPersonName,
                        SalesPersonId = creditNoteLine.CreditNote.SalesPersonId,
                        BranchId = creditNoteLine.CreditNote.BranchId
                    };
                    if (@group.Key.HasValue)
                    {
                        Product product = Products.GetItem(@group.Key.Value.ToString(), null);
                        x.ItemCode = product.ItemCode;
                        x.Description = product.Description;
                        x.ProductType = product.Type;
                        if (x.ProductType.HasFlag(ProductType.Service))
                        {
                            x.TotalService = x.QuantityInvoiced * (double)x.UnitPrice;
                        }
                        if (x.ProductType.HasFlag(ProductType.Physical))
                        {
                            x.TotalPhysical = x.QuantityInvoiced * (double)x.UnitPrice;
                        }
                    }
                    return x;
                });
            // The whole report is materialized here, which runs all the deferred mapping and
            // product lookups. Union keeps the order invoices, sales bills, credit notes, cash
            // bills, and drops any item equal to an earlier one under InventorySalesReportItem's
            // equality.
            result.AddRange(query.Union(query2).Union(query4).Union(query3));
            return result;
        }

        #region IServiceBase<InventorySalesReportItem> Members

        /// <summary>
        /// Report rows have no identity of their own, so single-item reads are not supported.
        /// </summary>
        public InventorySalesReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Same as GetItem: rows cannot be fetched by id.
        /// </summary>
        public InventorySalesReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only StartDate and EndDate of the query model are used; the set is returned whole, with
        /// just its List filled.
        /// </summary>
        public IResultSet<InventorySalesReportItem> Query(QueryModel query)
        {
            var data = this.GetReport(query.StartDate, query.EndDate);
            var result =new ResultSet<InventorySalesReportItem>
            {
                List = data
            }; 
            return result;
        }

        /// <summary>
        /// The report is derived from documents, so rows cannot be saved.
        /// </summary>
        public InventorySalesReportItem Submit(InventorySalesReportItem model)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICollectionService<InventorySalesReportItem> Members

        /// <summary>
        /// A free-text query string cannot be served; callers must use Query with a date range.
        /// </summary>
        public IEnumerable<InventorySalesReportItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IDeleteService<InventorySalesReportItem> Members

        /// <summary>
        /// Rows cannot be deleted, because each one only mirrors a document line.
        /// </summary>
        public void Delete(InventorySalesReportItem item)
        {
            throw new NotSupportedException();
        }

        #endregion


    }
}
