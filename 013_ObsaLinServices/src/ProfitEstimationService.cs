/*
 * Builds profit-estimation rows from sales documents dated within a range, each row holding the
 * sale price, cost, quantity, salesperson and tax code, and offers two ways to cost them. Query
 * reads the start, end and a flag from the query model and calls one of two methods.
 * GetProfitEstimationBasedOnTransactionCost costs rows from stock transactions recorded against
 * each document or serial. GetProfitEstimationReport uses each product's stored unit cost. Both
 * load invoices, cash bills, sales bills and credit notes through the injected services with a
 * date-and-status filter, flatten their lines into ProfitEstimationItem values and merge the
 * sources with Union, and credit-note rows carry negative quantities. The remaining service
 * members throw NotSupportedException, so only Query returns data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using Grassland.Business;

namespace ObsaLin.Services
{
    /// <summary>
    /// Names ProfitEstimationItemQueryModel as this service's query model; Query casts its incoming
    /// QueryModel to that type and reads the dates and flag from it.
    /// </summary>
    [ServiceQueryType(QueryType = typeof(ProfitEstimationItemQueryModel))]
    public class ProfitEstimationService : IServiceBase<ProfitEstimationItem>, ICollectionService<ProfitEstimationItem>, IDeleteService<ProfitEstimationItem>
    {
        /// <summary>
        /// Filled by Unity property injection, like every [Dependency] property here; none of them
        /// is null-checked, so all must be set before either report method runs.
        /// </summary>
        [Dependency]
        public InvoiceService Invoices { get; set; }
        /// <summary>
        /// Delivery notes supply the rows for invoices that have deliveries in the transaction-cost
        /// path.
        /// </summary>
        [Dependency]
        public IServiceBase<DeliveryNote> DeliveryNotes { get; set; }
        /// <summary>
        /// Looked up per sales-bill and credit-note line in the transaction-cost path, and per line
        /// with a product in every helper of the report path.
        /// </summary>
        [Dependency]
        public ProductService Products { get; set; }
        [Dependency]
        public IServiceBase<SalesBill> SalesBills { get; set; }
        [Dependency]
        public IServiceBase<CashBill> CashBills { get; set; }
        [Dependency]
        public IServiceBase<CreditNote> CreditNotes { get; set; }
        /// <summary>
        /// Read only to refresh EnableMultiDelivery at the start of the transaction-cost method.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        
        /// <summary>
        /// Overwritten from the CRM delivering configuration each time
        /// GetProfitEstimationBasedOnTransactionCost starts.
        /// </summary>
        public bool EnableMultiDelivery { get; set; }

        [Dependency]
        public IServiceBase<TaxTable> TaxTables { get; set; }
        /// <summary>
        /// Queried once per costed line or serial, at enumeration time, to find Sales or Return
        /// movements and their unit costs.
        /// </summary>
        [Dependency]
        public IServiceBase<StockTransaction> StockTransactions { get; set; }

        /// <summary>
        /// Produces one row per sold line, or one per serial on serialised lines, with UnitCost
        /// taken from stock transactions. Rows come from delivery-note lines for invoices with
        /// deliveries, from invoice lines for invoices without them, and from cash-bill, sales-bill
        /// and credit-note lines. Every projection is lazy, so the stock and product lookups run
        /// only when result.AddRange enumerates the merged sequence, one query per line or serial.
        /// </summary>
        public IEnumerable<ProfitEstimationItem> GetProfitEstimationBasedOnTransactionCost(DateTime start, DateTime end)
        {
            // Read before any document is loaded, so the property matches the configuration at the
            // time of this call.
            EnableMultiDelivery = ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Delivering.EnableMultipleDelivery);
            // Stays empty until the merged sequence is added at the end.
            var result = new List<ProfitEstimationItem>();

            // query
            var queryInvoice = string.Format(@"(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + DocumentStatusQuery.GenerateNot(InvoiceStatus.Canceled), start, end);
            // Delivery notes get only the date range and no status filter. The format keeps whole
            // minutes, so an end of 17:45:59 is written as 17:45, and documents later in that
            // minute fall outside the BETWEEN.
            var queryDelivery = string.Format(@"(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')", start, end);
            // Cash bills exclude Canceled and sales bills exclude Void; each status clause is
            // joined to the shared date clause with AND.
            var queryCashBill = string.Format(@"(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled), start, end);
            var querySalesBill = string.Format(@"(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + DocumentStatusQuery.GenerateNot(SalesBillStatus.Void), start, end);
            // Canceled credit notes are excluded, and so are closed ones.
            var queryCreditNote = string.Format(@"(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + DocumentStatusQuery.GenerateNot(CreditNoteStatus.Canceled,CreditNoteStatus.Closed), start, end);

            // Delivery notes are included so the next line can tell which invoices have
            // deliveries.
            var invoices = Invoices.GetCollection(queryInvoice, new[] { "InvoiceLines", "DeliveryNotes", "InvoiceLines.Product" });
            // Invoices with at least one delivery note are left out here; their sales reach the
            // report through the delivery-note lines instead.
            var invoicesDeliveryNotes = (from x in invoices where !x.DeliveryNotes.Any() select x);     

            // Each delivery note comes with its invoice and lines, because price, tax code and
            // salesperson are read from the linked invoice line rather than the delivery line.
            var deliveryNotes = DeliveryNotes.GetCollection(queryDelivery, new[] { "Invoice.InvoiceLines", "DeliveryNoteLines.InvoiceLine", "DeliveryNoteLines.Product" });
            // Sales and cash bills load their lines with products, so Product.Name can be read on
            // each line.
            var salesBills = SalesBills.GetCollection(querySalesBill, new[] { "SalesBillLines", "SalesBillLines.Product" });
            var cashBills = CashBills.GetCollection(queryCashBill, new[] { "CashBillLines", "CashBillLines.Product" });
            // Credit-note ItemCode later comes from a separate product lookup, not from these
            // includes.
            var creditNotes = CreditNotes.GetCollection(queryCreditNote, new[] { "CreditNoteLines", "CreditNoteLines.Product" });

            // Delivery lines without an invoice line are dropped, since price, tax code and
            // salesperson all come from it.
            var invoiceProfitEstimation = deliveryNotes
                .Where(x => x.DeliveryNoteLines != null)
                .SelectMany(x => x.DeliveryNoteLines)
                .Where(x => x.InvoiceLine != null)
                .SelectMany(deliveryNoteLine =>
                {
                    // A currency rate of 0 is treated as 1, so the price isn't zeroed: a UnitValue
                    // of 50 at rate 1.2 gives a UnitPrice of 60, and at rate 0 it stays 50.
                    var rate = deliveryNoteLine.InvoiceLine.Invoice.Currency.Rate == 0 ? 1 : deliveryNoteLine.InvoiceLine.Invoice.Currency.Rate;

                    // A line with a Serials dynamic property becomes one row per serial, each with
                    // QuantitySold 1, instead of a single row carrying the line quantity.
                    if (deliveryNoteLine.Dynamic.ContainsProperty("Serials"))
                    {
                        // Read as a List<string>; an empty list produces no rows at all for this
                        // line.
                        var serials = deliveryNoteLine.Dynamic.GetProperty<List<string>>("Serials");
                        // Returned lazily, so each serial's stock query runs only when the outer
                        // sequence is enumerated.
                        return serials.Select(serial =>
                        {
                            // DocumentId joins both numbers as "delivery (invoice)", for example
                            // "DN-7 (INV-3)".
                            var serialItem = new ProfitEstimationItem()
                            {
                                ItemId = deliveryNoteLine.ProductId ?? 0,
                                ItemCode = deliveryNoteLine.Item,
                                Date = deliveryNoteLine.DeliveryNote.Date,
                                UnitPrice =
                                    deliveryNoteLine.InvoiceLine.UnitValue.HasValue
                                        ? deliveryNoteLine.InvoiceLine.UnitValue.Value*rate
                                        : 0,
                                QuantitySold = 1,
                                DocumentId =
                                    String.Format("{0} ({1})", deliveryNoteLine.DeliveryNote.DocumentId,
                                        deliveryNoteLine.DeliveryNote.Invoice.DocumentId),
                                SalesPerson = deliveryNoteLine.InvoiceLine.Invoice.SalesPersonName,
                                SalesPersonId = deliveryNoteLine.InvoiceLine.Invoice.SalesPersonId,
                                TaxCode = deliveryNoteLine.InvoiceLine.TaxChargeCode,
                                Serial = serial,
                                Name = deliveryNoteLine.Product != null ? deliveryNoteLine.Product.Name : string.Empty,
                            };

                            // Cost comes from the first Sales stock transaction for this serial
                            // and product. The query isn't restricted to this delivery note, and
                            // when nothing matches UnitCost keeps the item's default.
                            if (deliveryNoteLine.InvoiceLine.ProductId != null)
                            {
                                // EscapeQueryValue doubles any single quote so the serial stays
                                // inside the quoted literal of the query string.
                                var stockTransaction = StockTransactions.GetCollection(string.Format("it.Serial = '{0}' AND it.ProductId = {1} AND it.TransactionType = {2}", EscapeQueryValue(serial), deliveryNoteLine.InvoiceLine.ProductId.Value, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Sales))).FirstOrDefault();
                                // A null UnitCost on the matched transaction becomes 0.
                                if (stockTransaction != null)
                                    serialItem.UnitCost = stockTransaction.UnitCost.GetValueOrDefault(0);
                            }

                            return serialItem;
                        });
                    }

                    // A line without serials becomes one row carrying the delivered quantity, and
                    // a null quantity becomes 0.
                    var item = new ProfitEstimationItem()
                    {
                        ItemId = deliveryNoteLine.ProductId ?? 0,
                        ItemCode = deliveryNoteLine.Item,
                        Date = deliveryNoteLine.DeliveryNote.Date,
                        UnitPrice =
                             deliveryNoteLine.InvoiceLine.UnitValue.HasValue
                                 ? deliveryNoteLine.InvoiceLine.UnitValue.Value*rate
                                 : 0,
                        QuantitySold = deliveryNoteLine.Quantity ?? 0,
                        DocumentId =
                             String.Format("{0} ({1})", deliveryNoteLine.DeliveryNote.DocumentId,
                                 deliveryNoteLine.DeliveryNote.Invoice.DocumentId),
                        SalesPerson = deliveryNoteLine.InvoiceLine.Invoice.SalesPersonName,
                        SalesPersonId = deliveryNoteLine.InvoiceLine.Invoice.SalesPersonId,
                        TaxCode = deliveryNoteLine.InvoiceLine.TaxChargeCode,
                        Name = deliveryNoteLine.Product != null ? deliveryNoteLine.Product.Name : string.Empty
                    };

                    // Only product lines are costed; lines without a product keep the default
                    // UnitCost.
                    if (deliveryNoteLine.ProductId != null)
                    {
                        // Collects the Sales movements linked to this delivery note for the
                        // product. If the note holds several lines of the same product, each of
                        // those rows gets the same averaged cost.
                        var stockTransactions = StockTransactions.GetCollection(string.Format("it.Link.TypeName = 'DeliveryNote' AND it.Link.LinkedId = {0} AND it.ProductId = {1} AND it.TransactionType = {2}", deliveryNoteLine.DeliveryNoteId, deliveryNoteLine.ProductId, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Sales)));
                        // A zero or null line quantity skips costing entirely.
                        if (deliveryNoteLine.Quantity.GetValueOrDefault(0) != 0)
                        {
                            // Guards the division below: when no transactions are found, or their
                            // quantities cancel out, the sum is 0 and UnitCost stays unset.
                            if (stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)) != 0)
                            {
                                // Quantity-weighted mean cost, in which the two negations cancel.
                                // Quantities 2 and 3 at costs 10 and 20 give (20 + 60) / 5 = 16,
                                // and the result is the same if both quantities are negative.
                                item.UnitCost =
                                    -stockTransactions.Sum(x => x.UnitCost.GetValueOrDefault(0) * (decimal) x.Quantity.GetValueOrDefault(0)) /
                                    (decimal) (-stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)));
                            }
                        }
                    }

                    // Wrapped in a one-item list so both branches hand SelectMany a sequence.
                    return new List<ProfitEstimationItem> { item };
                });

            // Follows the delivery-note projection, but works on lines of invoices without
            // deliveries and uses the invoice's own date and DocumentId.
            var invoiceProfitEstimation2 = invoicesDeliveryNotes
                .Where(x => x.InvoiceLines != null)
                .SelectMany(x => x.InvoiceLines)
                .SelectMany(invoiceLine =>
                {
                    // Same rate rule: a rate of 0 counts as 1.
                    var rate = invoiceLine.Invoice.Currency.Rate == 0 ? 1 : invoiceLine.Invoice.Currency.Rate;

                    // Serialised invoice lines expand to one row per serial, as in the
                    // delivery-note branch.
                    if (invoiceLine.Dynamic.ContainsProperty("Serials"))
                    {
                        var serials = invoiceLine.Dynamic.GetProperty<List<string>>("Serials");
                        return serials.Select(serial =>
                        {
                            var serialItem = new ProfitEstimationItem()
                            {
                                ItemId = invoiceLine.ProductId ?? 0,
                                ItemCode = invoiceLine.Item,
                                Date = invoiceLine.Invoice.Date,
                                UnitPrice =
                                    invoiceLine.UnitValue.HasValue ? invoiceLine.UnitValue.Value*rate : 0,
                                QuantitySold = 1,
                                DocumentId = (invoiceLine.Invoice.DocumentId),
                                SalesPerson = invoiceLine.Invoice.SalesPersonName,
                                SalesPersonId = invoiceLine.Invoice.SalesPersonId,
                                TaxCode = invoiceLine.TaxChargeCode,
                                Serial = serial,
                                Name = invoiceLine.Product != null ? invoiceLine.Product.Name : string.Empty,
                            };

                            if (invoiceLine.ProductId != null)
                            {
                                // The first Sales transaction for this serial and product is used,
                                // whichever document it is linked to.
                                var stockTransaction = StockTransactions.GetCollection(string.Format("it.Serial = '{0}' AND it.ProductId = {1} AND it.TransactionType = {2}", EscapeQueryValue(serial), invoiceLine.ProductId.Value, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Sales))).FirstOrDefault();
                                if (stockTransaction != null)
                                    serialItem.UnitCost = stockTransaction.UnitCost.GetValueOrDefault(0);
                            }

                            return serialItem;
                        });
                    }

                    var item = new ProfitEstimationItem()
                    {
                        ItemId = invoiceLine.ProductId ?? 0,
                        ItemCode = invoiceLine.Item,
                        Date = invoiceLine.Invoice.Date,
                        UnitPrice =
                             invoiceLine.UnitValue.HasValue ? invoiceLine.UnitValue.Value*rate : 0,
                        QuantitySold = invoiceLine.Quantity ?? 0,
                        DocumentId = (invoiceLine.Invoice.DocumentId),
                        SalesPerson = invoiceLine.Invoice.SalesPersonName,
                        SalesPersonId = invoiceLine.Invoice.SalesPersonId,
                        TaxCode = invoiceLine.TaxChargeCode,
                        Name = invoiceLine.Product != null ? invoiceLine.Product.Name : string.Empty
                    };

                    // Non-serial invoice lines are averaged the same way as delivery lines.
                    if (invoiceLine.ProductId != null)
                    {
                        // Stock movements are matched through their link to this invoice, not to a
                        // delivery note.
                        var stockTransactions = StockTransactions.GetCollection(string.Format("it.Link.TypeName = 'Invoice' AND it.Link.LinkedId = {0} AND it.ProductId = {1} AND it.TransactionType = {2}", invoiceLine.InvoiceId, invoiceLine.ProductId, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Sales)));
                        if (invoiceLine.Quantity.GetValueOrDefault(0) != 0)
                        {
                            if (stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)) != 0)
                            {
                                // Same weighted mean as above, taken over the invoice's Sales
                                // movements for this product.
                                item.UnitCost =
                                    -stockTransactions.Sum(x => x.UnitCost.GetValueOrDefault(0) * (decimal) x.Quantity.GetValueOrDefault(0)) /
                                    (decimal) (-stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)));
                            }
                        }
                    }

                    return new List<ProfitEstimationItem> { item };
                });

            // Cash-bill lines follow the invoice pattern, with the rate, date, DocumentId and
            // salesperson taken from the cash bill.
            var cashBillProfitestimation = cashBills
                .Where(x => x.CashBillLines != null)
                .SelectMany(x => x.CashBillLines)
                .SelectMany(cashBillLine =>
                {
                    // Any exception while building a cash-bill line, for instance a null
                    // navigation property, yields no row for that line and lets the report
                    // continue. In the serial branch the rows are built lazily after this block
                    // has returned, so failures inside them are not caught here.
                    try
                    {
                        // The rate is read inside the try, so a failure here drops only this line.
                        var rate = cashBillLine.CashBill.Currency.Rate == 0 ? 1 : cashBillLine.CashBill.Currency.Rate;

                        if (cashBillLine.Dynamic.ContainsProperty("Serials"))
                        {
                            var serials = cashBillLine.Dynamic.GetProperty<List<string>>("Serials");
                            return serials.Select(serial =>
                            {
                                var serialItem = new ProfitEstimationItem()
                                {
                                    ItemId = cashBillLine.ProductId ?? 0,
                                    ItemCode = cashBillLine.Item,
                                    Date = cashBillLine.CashBill.Date,
                                    UnitPrice =
                                        cashBillLine.UnitValue.HasValue ? cashBillLine.UnitValue.Value*rate : 0,
                                    QuantitySold = 1,
                                    DocumentId = (cashBillLine.CashBill.DocumentId),
                                    SalesPerson = cashBillLine.CashBill.SalesPersonName,
                                    SalesPersonId = cashBillLine.CashBill.SalesPersonId,
                                    TaxCode = cashBillLine.TaxChargeCode,
                                    Serial = serial,
                                    Name = cashBillLine.Product != null ? cashBillLine.Product.Name : string.Empty,
                                };

                                // Cash-bill serials are costed from the first matching Sales
                                // transaction, as for invoices.
                                if (cashBillLine.ProductId != null)
                                {
                                    var stockTransaction = StockTransactions.GetCollection(string.Format("it.Serial = '{0}' AND it.ProductId = {1} AND it.TransactionType = {2}", EscapeQueryValue(serial), cashBillLine.ProductId.Value, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Sales))).FirstOrDefault();
                                    if (stockTransaction != null)
                                        serialItem.UnitCost = stockTransaction.UnitCost.GetValueOrDefault(0);
                                }

                                return serialItem;
                            });
                        }

                        var item = new ProfitEstimationItem()
                        {
                            ItemId = cashBillLine.ProductId ?? 0,
                            ItemCode = cashBillLine.Item,
                            Date = cashBillLine.CashBill.Date,
                            UnitPrice =
                                cashBillLine.UnitValue.HasValue ? cashBillLine.UnitValue.Value*rate : 0,
                            QuantitySold = cashBillLine.Quantity ?? 0,
                            DocumentId = (cashBillLine.CashBill.DocumentId),
                            SalesPerson = cashBillLine.CashBill.SalesPersonName,
                            SalesPersonId = cashBillLine.CashBill.SalesPersonId,
                            TaxCode = cashBillLine.TaxChargeCode,
                            Name = cashBillLine.Product != null ?cashBillLine.Product.Name : string.Empty
                        };

                        if (cashBillLine.ProductId != null)
                        {
                            // Movements are matched through the link type 'CashBill' and this cash
                            // bill's id.
                            var stockTransactions = StockTransactions.GetCollection(string.Format("it.Link.TypeName = 'CashBill' AND it.Link.LinkedId = {0} AND it.ProductId = {1} AND it.TransactionType = {2}", cashBillLine.CashBillId, cashBillLine.ProductId, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Sales)));
                            if (cashBillLine.Quantity.GetValueOrDefault(0) != 0)
                            {
                                if (stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)) != 0)
                                {
                                    // Same weighted mean cost as the invoice and delivery paths.
                                    item.UnitCost =
                                        -stockTransactions.Sum(x => x.UnitCost.GetValueOrDefault(0) * (decimal) x.Quantity.GetValueOrDefault(0)) /
                                        (decimal) (-stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)));
                                }
                            }
                        }

                        return new List<ProfitEstimationItem> { item };
                    }
                    catch
                    {
                        // An empty list lets SelectMany carry on with nothing added for the failed
                        // line.
                        return new List<ProfitEstimationItem>();
                    }
                });

            // Sales bills are priced from the line total rather than UnitValue, with no currency
            // rate applied. Lines without a product are skipped before the product lookup.
            var salesBillProfitestimation = salesBills
                .Where(x => x.SalesBillLines != null)
                .SelectMany(x => x.SalesBillLines)
                .Where(x => x.ProductId != null)
                .SelectMany(salesBillLine =>
                {
                    // One lookup per line supplies ItemCode in place of the line's own Item.
                    var product = Products.GetItemById(salesBillLine.ProductId.Value);

                    // Serial rows are built only when Quantity is non-zero, which keeps the Total
                    // / Quantity division below from dividing by zero.
                    if (salesBillLine.Dynamic.ContainsProperty("Serials") && salesBillLine.Quantity != 0)
                    {
                        // An empty Serials list gives no rows for the line.
                        var serials = salesBillLine.Dynamic.GetProperty<List<string>>("Serials");
                        return serials.Select(serial =>
                        {
                            // UnitPrice spreads the line total over its quantity: Total 90 on
                            // Quantity 3 gives 30 on each serial row.
                            var serialItem = new ProfitEstimationItem()
                            {
                                ItemId = salesBillLine.ProductId ?? 0,
                                ItemCode = product.ItemCode,
                                Date = salesBillLine.SalesBill.Date,
                                UnitPrice =
                                    (salesBillLine.Total ?? 0)/(decimal)salesBillLine.Quantity,
                                QuantitySold = 1,
                                DocumentId = (salesBillLine.SalesBill.DocumentId),
                                SalesPerson = salesBillLine.SalesBill.SalesPersonName,
                                SalesPersonId = salesBillLine.SalesBill.SalesPersonId,
                                TaxCode = salesBillLine.TaxChargeCode,
                                Serial = serial,
                                Name = salesBillLine.Product != null ? salesBillLine.Product.Name : string.Empty,
                            };

                            // ProductId is already non-null after the earlier filter, so this
                            // check always passes.
                            if (salesBillLine.ProductId != null)
                            {
                                var stockTransaction = StockTransactions.GetCollection(string.Format("it.Serial = '{0}' AND it.ProductId = {1} AND it.TransactionType = {2}", EscapeQueryValue(serial), salesBillLine.ProductId.Value, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Sales))).FirstOrDefault();
                                if (stockTransaction != null)
                                    serialItem.UnitCost = stockTransaction.UnitCost.GetValueOrDefault(0);
                            }

                            return serialItem;
                        });
                    }

                    // When the quantity is 0 the row gets UnitPrice 0 instead of a division.
                    var item = new ProfitEstimationItem()
                    {
                        ItemId = salesBillLine.ProductId ?? 0,
                        ItemCode = product.ItemCode,
                        Date = salesBillLine.SalesBill.Date,
                        UnitPrice =
                            salesBillLine.Quantity != 0 ? (salesBillLine.Total ?? 0)/(decimal)salesBillLine.Quantity : 0,
                        QuantitySold = salesBillLine.Quantity,
                        DocumentId = (salesBillLine.SalesBill.DocumentId),
                        SalesPerson = salesBillLine.SalesBill.SalesPersonName,
                        SalesPersonId = salesBillLine.SalesBill.SalesPersonId,
                        TaxCode = salesBillLine.TaxChargeCode,
                        Name = salesBillLine.Product != null ? salesBillLine.Product.Name : string.Empty
                    };

                    if (salesBillLine.ProductId != null)
                    {
                        // Movements are matched through the link type 'SalesBill' and this bill's
                        // id.
                        var stockTransactions = StockTransactions.GetCollection(string.Format("it.Link.TypeName = 'SalesBill' AND it.Link.LinkedId = {0} AND it.ProductId = {1} AND it.TransactionType = {2}", salesBillLine.SalesBillId, salesBillLine.ProductId, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Sales)));
                        if (salesBillLine.Quantity != 0)
                        {
                            if (stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)) != 0)
                            {
                                // Weighted mean of the linked Sales movements, computed as in the
                                // other paths.
                                item.UnitCost =
                                    -stockTransactions.Sum(x => x.UnitCost.GetValueOrDefault(0) * (decimal) x.Quantity.GetValueOrDefault(0)) /
                                    (decimal) (-stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)));
                            }
                        }
                    }

                    return new List<ProfitEstimationItem> { item };
                });

            // Credit notes count as negative sales. Only product lines with a positive quantity
            // pass, and their rows carry QuantitySold -1 per serial, or minus the line quantity.
            var creditNoteProfitEstimation = creditNotes
                .Where(x => x.CreditNoteLines != null)
                .SelectMany(x => x.CreditNoteLines)
                .Where(x => x.ProductId != null && x.Quantity.GetValueOrDefault(0) > 0)
                .SelectMany(creditNoteLine =>
                {
                    // The product lookup supplies ItemCode, as for sales bills.
                    var product = Products.GetItemById(creditNoteLine.ProductId.Value);

                    // After the filter Quantity is always positive, so the Serials property alone
                    // decides this branch.
                    if (creditNoteLine.Dynamic.ContainsProperty("Serials") && (creditNoteLine.Quantity != 0 || !creditNoteLine.Quantity.HasValue))
                    {
                        var serials = creditNoteLine.Dynamic.GetProperty<List<string>>("Serials");
                        return serials.Select(serial =>
                        {
                            // UnitPrice is Total / Quantity; the filter keeps Quantity above 0, so
                            // Total 40 on Quantity 2 gives 20 per serial row.
                            var serialItem = new ProfitEstimationItem()
                            {
                                ItemId = creditNoteLine.ProductId ?? 0,
                                ItemCode = product.ItemCode,
                                Date = creditNoteLine.CreditNote.Date,
                                UnitPrice =
                                    (creditNoteLine.Total ?? 0)/(decimal)creditNoteLine.Quantity.Value,
                                QuantitySold = -1,
                                DocumentId = (creditNoteLine.CreditNote.DocumentId),
                                SalesPerson = creditNoteLine.CreditNote.SalesPersonName,
                                SalesPersonId = creditNoteLine.CreditNote.SalesPersonId,
                                TaxCode = creditNoteLine.TaxChargeCode,
                                Serial = serial,
                                Name = creditNoteLine.Product != null ? creditNoteLine.Product.Name : string.Empty
                            };

                            // ProductId is non-null here because of the filter, so this check
                            // always passes.
                            if (creditNoteLine.ProductId != null)
                            {
                                // Returned stock is matched on Return rather than Sales,
                                // because a credit brings goods back into stock.
                                var stockTransaction = StockTransactions.GetCollection(string.Format("it.Serial = '{0}' AND it.ProductId = {1} AND it.TransactionType = {2}", EscapeQueryValue(serial), creditNoteLine.ProductId.Value, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Return))).FirstOrDefault();
                                if (stockTransaction != null)
                                    serialItem.UnitCost = stockTransaction.UnitCost.GetValueOrDefault(0);
                            }

                            return serialItem;
                        });
                    }

                    // Quantity 2 becomes QuantitySold -2, with the same Total / Quantity unit
                    // price.
                    var item = new ProfitEstimationItem()
                    {
                        ItemId = creditNoteLine.ProductId ?? 0,
                        ItemCode = product.ItemCode,
                        Date = creditNoteLine.CreditNote.Date,
                        UnitPrice =
                            (creditNoteLine.Total ?? 0)/(decimal)creditNoteLine.Quantity.Value,
                        QuantitySold = -creditNoteLine.Quantity.GetValueOrDefault(0),
                        DocumentId = (creditNoteLine.CreditNote.DocumentId),
                        SalesPerson = creditNoteLine.CreditNote.SalesPersonName,
                        SalesPersonId = creditNoteLine.CreditNote.SalesPersonId,
                        TaxCode = creditNoteLine.TaxChargeCode,
                        Name = creditNoteLine.Product != null ? creditNoteLine.Product.Name : string.Empty
                    };

                    if (creditNoteLine.ProductId != null)
                    {
                        // Return movements linked to this credit note give its weighted cost,
                        // computed as in the sales paths.
                        var stockTransactions = StockTransactions.GetCollection(string.Format("it.Link.TypeName = 'CreditNote' AND it.Link.LinkedId = {0} AND it.ProductId = {1} AND it.TransactionType = {2}", creditNoteLine.CreditNoteId, creditNoteLine.ProductId, ESQLHelper.EnumQuery.GetFullName(StockTransactionType.Return)));
                        if (creditNoteLine.Quantity.GetValueOrDefault(0) != 0)
                        {
                            if (stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)) != 0)
                            {
                                // Return quantities of 1 and 1 at costs 12 and 14 give a UnitCost
                                // of 13.
                                item.UnitCost =
                                    -stockTransactions.Sum(x => x.UnitCost.GetValueOrDefault(0) * (decimal) x.Quantity.GetValueOrDefault(0)) /
                                    (decimal) (-stockTransactions.Sum(x => x.Quantity.GetValueOrDefault(0)));
                            }
                        }
                    }

                    return new List<ProfitEstimationItem> { item };
                });

            // Union, unlike Concat, drops rows that compare equal under ProfitEstimationItem's
            // equality. Rows from invoices without deliveries come first and delivery-note rows
            // come last.
            var allProfitEstimation = invoiceProfitEstimation2.Union(salesBillProfitestimation).Union(cashBillProfitestimation).Union(creditNoteProfitEstimation).Union(invoiceProfitEstimation);

            // Enumerating here runs every lambda above along with its stock and product queries,
            // so all data access happens before this method returns.
            result.AddRange(allProfitEstimation);

            return result;
        }

        /// <summary>
        /// Report variant that costs each row at the product's stored UnitCost instead of from
        /// stock transactions. It reads invoice lines directly, with no delivery-note handling and
        /// no serial expansion. Lines are grouped by ProductId only so each helper can see the
        /// product key; groups aren't aggregated, so each line still yields one row.
        /// </summary>
        public IEnumerable<ProfitEstimationItem> GetProfitEstimationReport(DateTime start, DateTime end)
        {
            var result = new List<ProfitEstimationItem>();

            // query
            var queryInvoice = string.Format(@"(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + DocumentStatusQuery.GenerateNot(InvoiceStatus.Canceled), start, end);
            // Uses the same status exclusions as the transaction-cost path; delivery notes aren't
            // loaded here.
            var queryCashBill = string.Format(@"(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled), start, end);
            var querySalesBill = string.Format(@"(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + DocumentStatusQuery.GenerateNot(SalesBillStatus.Void), start, end);
            // Credit notes again exclude both Canceled and Closed.
            var queryCreditNote = string.Format(@"(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + DocumentStatusQuery.GenerateNot(CreditNoteStatus.Canceled, CreditNoteStatus.Closed), start, end);

            // get the documents
            var invoices = Invoices.GetCollection(queryInvoice, new[] { "InvoiceLines " });
            // Each source is flattened, grouped by ProductId and mapped line by line through the
            // matching ProfitEstimationHelper overload. Invoice and cash-bill groups with a null
            // ProductId are dropped, while sales-bill and credit-note groups keep them, and those
            // rows get no product data.
            var salesbills = SalesBills.GetCollection(querySalesBill, new[] { "SalesBillLines.Product" });
            var cashbills = CashBills.GetCollection(queryCashBill, new[] { "CashBillLines.Product" });
            // Rows come out grouped by product rather than by document, because the grouping
            // happens before the projection.
            var creditNotes = CreditNotes.GetCollection(queryCreditNote, new[] { "CreditNoteLines" });
            
            // invoice profit estimation
            var invoiceProfitEstimation =
                from invoiceLine in
                    (from x in invoices from y in x.InvoiceLines select y)
                group invoiceLine by invoiceLine.ProductId
                into group2
                where group2.Key != null
                from i in group2
                select ProfitEstimationHelper(group2, i);

            // cashbill profit estimation
            var cashbillProfitEstimation =
                from cashBillLine in
                    (from x in cashbills from y in x.CashBillLines select y)
                group cashBillLine by cashBillLine.ProductId
                into group2
                where group2.Key != null
                from i in group2
                select ProfitEstimationHelper(group2, i);

            // salesbill profit estimation
            var salesbillProfitEstimation =
                from salesBillLine in
                    (from x in salesbills from y in x.SalesBillLines select y)
                group salesBillLine by salesBillLine.ProductId
                    into group2
                    from i in group2
                    select ProfitEstimationHelper(group2, i);

            // creditnote profit estimation
            var creditnoteProfitEstimation =
                from creditNoteLine in
                    (from x in creditNotes from y in x.CreditNoteLines select y)
                group creditNoteLine by creditNoteLine.ProductId
                    into group2
                    from i in group2
                    select ProfitEstimationHelper(group2, i);
            
            // combine all profit estimation
            var allProfitEstimation =invoiceProfitEstimation.Union(salesbillProfitEstimation).Union(cashbillProfitEstimation).Union(creditnoteProfitEstimation);
            
            // add to the results
            result.AddRange(allProfitEstimation);
           
            // As in the other path, the queries run when AddRange enumerates them, making one
            // Products.GetItem call per line with a product, and Union drops rows that compare
            // equal.
            return result;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted query literal, turning "A'1"
        /// into "A''1". Null is returned as null, which string.Format writes as an empty string.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Maps an invoice line to a row priced at UnitValue times the currency rate, where a rate
        /// of 0 counts as 1. The group is used only for its key, which triggers a product lookup
        /// that overrides ItemCode and sets UnitCost and Description.
        /// </summary>
        ProfitEstimationItem ProfitEstimationHelper(IGrouping<int?, InvoiceLine> group, InvoiceLine invoiceLine)
        {
            var rate = invoiceLine.Invoice.Currency.Rate == 0 ? 1 : invoiceLine.Invoice.Currency.Rate;

            var item = new ProfitEstimationItem()
            {
                ItemId = invoiceLine.ProductId ?? 0,
                ItemCode = invoiceLine.Item,
                Date = invoiceLine.Invoice.Date,
                UnitPrice = invoiceLine.UnitValue.HasValue ? invoiceLine.UnitValue.Value * rate : 0,
                QuantitySold = invoiceLine.Quantity ?? 0,
                DocumentId = (invoiceLine.Invoice.DocumentId),
                SalesPerson = invoiceLine.Invoice.SalesPersonName,
                SalesPersonId = invoiceLine.Invoice.SalesPersonId,
                TaxCode = invoiceLine.TaxChargeCode,
                Name = invoiceLine.Product != null ? invoiceLine.Product.Name : string.Empty
            };

            // For a null key the row keeps the line's own Item as ItemCode and gets no cost or
            // description.
            if (group.Key != null)
            {
                // Looks up the product by its id written as a string, once per line even within
                // one group. A product without a UnitCost gives a cost of 0.
                var product = Products.GetItem(group.Key.Value.ToString());
                item.ItemCode = product.ItemCode;
                item.UnitCost = product.UnitCost != null ?  product.UnitCost.Value : 0;
                item.Description = product.Description;
            }
            
            return item;
        }

        /// <summary>
        /// Same mapping for cash-bill lines, using the cash bill's currency, date, DocumentId and
        /// salesperson.
        /// </summary>
        ProfitEstimationItem ProfitEstimationHelper(IGrouping<int?, CashBillLine> group, CashBillLine cashBillLine)
        {
            var rate = cashBillLine.CashBill.Currency.Rate == 0 ? 1 : cashBillLine.CashBill.Currency.Rate;

            var item = new ProfitEstimationItem()
            {
                ItemId = cashBillLine.ProductId ?? 0,
                ItemCode = cashBillLine.Item,
                Date = cashBillLine.CashBill.Date,
                UnitPrice = cashBillLine.UnitValue.HasValue ? cashBillLine.UnitValue.Value * rate : 0,
                QuantitySold = cashBillLine.Quantity ?? 0,
                DocumentId = (cashBillLine.CashBill.DocumentId),
                SalesPerson = cashBillLine.CashBill.SalesPersonName,
                SalesPersonId = cashBillLine.CashBill.SalesPersonId,
                TaxCode = cashBillLine.TaxChargeCode,
                Name = cashBillLine.Product != null ? cashBillLine.Product.Name : string.Empty
            };

            // The product key overrides ItemCode and supplies cost and description, as for
            // invoices.
            if (group.Key != null)
            {
                var product = Products.GetItem(group.Key.Value.ToString());
                item.ItemCode = product.ItemCode;
                item.UnitCost = product.UnitCost != null ? product.UnitCost.Value : 0;
                item.Description = product.Description;
            }
            
            return item;
        }

        /// <summary>
        /// Sales-bill rows take UnitPrice plus the per-unit share of PriceAdjust, with no currency
        /// rate, and get an ItemCode only when the product key is set.
        /// </summary>
        ProfitEstimationItem ProfitEstimationHelper(IGrouping<int?, SalesBillLine> group, SalesBillLine salesBillLine)
        {
            
            var itemadjustment = new decimal(0);
            
            // Spreads PriceAdjust over the quantity: UnitPrice 10 with PriceAdjust -6 on Quantity
            // 3 gives 10 - 2 = 8. With Quantity 0 the whole adjustment is added once, avoiding a
            // division by zero.
            if(salesBillLine.Quantity != 0)
                itemadjustment = (salesBillLine.PriceAdjust ?? 0) / (decimal)salesBillLine.Quantity;
            else
                itemadjustment = (salesBillLine.PriceAdjust ?? 0);

            var item = new ProfitEstimationItem()
            {
                ItemId = salesBillLine.ProductId ?? 0,
                Date = salesBillLine.SalesBill.Date,
                UnitPrice = (salesBillLine.UnitPrice) + (itemadjustment),
                QuantitySold = salesBillLine.Quantity,
                DocumentId = (salesBillLine.SalesBill.DocumentId),
                SalesPerson = salesBillLine.SalesBill.SalesPersonName,
                SalesPersonId = salesBillLine.SalesBill.SalesPersonId,
                TaxCode = salesBillLine.TaxChargeCode,
                Name = salesBillLine.Product != null ? salesBillLine.Product.Name : string.Empty
            };

            // This is the only place a sales-bill row gets an ItemCode, since the initializer
            // leaves it out.
            if (group.Key != null)
            {
                var product = Products.GetItem(group.Key.Value.ToString());
                item.ItemCode = product.ItemCode;
                item.UnitCost = product.UnitCost != null ? product.UnitCost.Value : 0;
                item.Description = product.Description;
            }
            
            return item;
        }

        /// <summary>
        /// Credit-note rows negate the quantity, so Quantity 2 gives QuantitySold -2 and a null
        /// quantity gives 0. The price uses UnitValue times the rate, as for invoices.
        /// </summary>
        ProfitEstimationItem ProfitEstimationHelper(IGrouping<int?, CreditNoteLine> group,CreditNoteLine creditNoteLine)
        {
            var rate = creditNoteLine.CreditNote.Currency.Rate == 0 ? 1 : creditNoteLine.CreditNote.Currency.Rate;

            var item = new ProfitEstimationItem()
            {
                ItemId = creditNoteLine.ProductId ?? 0,
                ItemCode = creditNoteLine.Item,
                Date = creditNoteLine.CreditNote.Date,
                UnitPrice = creditNoteLine.UnitValue.HasValue ? creditNoteLine.UnitValue.Value * rate : 0,
                QuantitySold = creditNoteLine.Quantity.HasValue ? -creditNoteLine.Quantity.Value : 0,
                DocumentId = (creditNoteLine.CreditNote.DocumentId),
                SalesPerson = creditNoteLine.CreditNote.SalesPersonName,
                SalesPersonId = creditNoteLine.CreditNote.SalesPersonId,
                TaxCode = creditNoteLine.TaxChargeCode,
                Name = creditNoteLine.Product != null ? creditNoteLine.Product.Name : string.Empty
            };

            // The product key overrides ItemCode and supplies cost and description, as in the
            // other helpers.
            if (group.Key != null)
            {
                var product = Products.GetItem(group.Key.Value.ToString());
                item.ItemCode = product.ItemCode;
                item.UnitCost = product.UnitCost != null ? product.UnitCost.Value : 0;
                item.Description = product.Description;
            }
            
            return item;
        }

        /// <summary>
        /// Rows exist only as computed query results, so lookups by id aren't supported.
        /// </summary>
        public ProfitEstimationItem GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public ProfitEstimationItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A plain string query isn't supported either; use Query with the typed model.
        /// </summary>
        public IEnumerable<ProfitEstimationItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Rows are computed rather than stored, so deleting and submitting are unsupported.
        /// </summary>
        public void Delete(ProfitEstimationItem item)
        {
            throw new NotSupportedException();
        }

        public ProfitEstimationItem Submit(ProfitEstimationItem model)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Expects a ProfitEstimationItemQueryModel; for any other type the as-cast yields null,
        /// and reading its flag then throws NullReferenceException.
        /// </summary>
        public IResultSet<ProfitEstimationItem> Query(QueryModel queryModel)
        {
            var query = queryModel as ProfitEstimationItemQueryModel;
            
            IEnumerable<ProfitEstimationItem> result;
            
            // A flag value of true selects the stock-transaction costing, while false or null
            // selects the stored-product-cost report.
            if(query.GetProfitEstimationReport == true)
                result = GetProfitEstimationBasedOnTransactionCost(query.StartDate, query.EndDate);
            else
                result = GetProfitEstimationReport(query.StartDate, query.EndDate);

            // Both methods return a filled List, so the ResultSet holds rows that are already
            // computed.
            return new ResultSet<ProfitEstimationItem>() { List = result };

        }
    }
}
