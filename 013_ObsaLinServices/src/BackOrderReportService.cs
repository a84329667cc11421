/*
 * Lists invoice lines that still have quantity waiting to be delivered. It loads invoices that are
 * not recurring, closed or canceled, together with their lines, delivery note lines, credit notes
 * and delivery notes. DeliveryNoteService then works out each line's ordered quantity and balance,
 * and every line with an outstanding balance becomes one report item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;

namespace ObsaLin.Services
{
    public class BackOrderReportService
    {
        [Dependency]
        public DeliveryNoteService DeliveryNotes { get; set; }

        [Dependency]
        public InvoiceService Invoices { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        public List<BackOrderReportItem> PrepareBackOrderReport()
        {
            var excludedStatus = DocumentStatusQuery.GenerateNot(InvoiceStatus.Recurring, InvoiceStatus.Closed,
                InvoiceStatus.Canceled);
            IEnumerable<Invoice> backOrderInvoices = Invoices.GetCollection(excludedStatus,
                new[] { "InvoiceLines.DeliveryNoteLines", "CreditNotes", "DeliveryNotes" });

            // A line is kept only when PrepareDeliveryNoteLine gives both quantities and a
            // non-zero balance. For example, ordered 10 with balance 3 yields a row showing 3 on
            // back order, while a balance of 0 drops the line.
            var invoiceLineWithDeliveryNoteLine =
                backOrderInvoices.SelectMany(x => x.InvoiceLines)
                    .Select(
                        invoiceLine =>
                            new Tuple<InvoiceLine, DeliveryNoteLine>(invoiceLine,
                                DeliveryNotes.PrepareDeliveryNoteLine(invoiceLine))).Where(x => x.Item2.QuantityOrdered != null && x.Item2.Balance != null && x.Item2.Balance.Value != 0).ToList();

            List<BackOrderReportItem> reports =
                invoiceLineWithDeliveryNoteLine.Select(x => new BackOrderReportItem()
                {
                    CustomerId = x.Item1.Invoice.CustomerId,
                    CustomerName = x.Item1.Invoice.CustomerName,
                    InvoiceDate = x.Item1.Invoice.Date,
                    InvoiceId = x.Item1.InvoiceId,
                    Invoice = x.Item1.Invoice.DocumentId,
                    ProductId = x.Item1.ProductId,
                    ItemCode = x.Item1.Item,
                    Description = x.Item1.Description,
                    QuantityBackOrder = x.Item2.Balance.Value,
                    QuantityOrdered = x.Item2.QuantityOrdered.Value
                }).ToList();
            // An empty list means no invoice line has an outstanding balance.
            return reports;
        }
    }
}
