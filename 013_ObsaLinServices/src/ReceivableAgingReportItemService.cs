/*
 * Builds a receivables aging report with one row per customer, each row holding that customer's
 * open balance split into six age bands. GetReceivableAging loads the qualifying customers in one
 * data context, then calls GetReceivableAgingAccount for each customer. That method opens its own
 * context, loads the invoices and credit notes with their receipt lines, and sorts their unpaid
 * remainders into bands by document date in memory. Query is the only interface member that
 * returns data.
 */
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Services
{
    public class ReceivableAgingReportItemService : IServiceBase<ReceivableAgingReportItem>, ICollectionService<ReceivableAgingReportItem>, IDeleteService<ReceivableAgingReportItem>
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public InvoiceService Invoices { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        /// <summary>
        /// Each customer costs one more pair of invoice and credit note queries, made through
        /// GetReceivableAgingAccount.
        /// </summary>
        public IEnumerable<ReceivableAgingReportItem> GetReceivableAging()
        {
            var reportList = new List<ReceivableAgingReportItem>();
            List<Customer> customers;
            // The customer list is materialized inside the using block because the context is
            // disposed before the loop reads it.
            using (var entities = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {
                // Only customers with at least one invoice past Draft or Canceled
                // appear, so a customer with only credit notes gets no row.
                customers = entities.CreateQuery<Customer>("[Customers]").Where(customer => customer.Invoices.Any(x => x.Status != InvoiceStatus.Draft && x.Status != InvoiceStatus.Draft && x.Status != InvoiceStatus.Canceled)).ToList();
            }

            foreach (var customer in customers)
            {
                var receivableAgingAccount = GetReceivableAgingAccount(customer.Id);
                reportList.Add(new ReceivableAgingReportItem
                {
                    CustomerName = customer.Name,
                    BelowThirty = receivableAgingAccount.BelowThirty,
                    Sixty = receivableAgingAccount.Sixty,
                    Ninety = receivableAgingAccount.Ninety,
                    HundredTweenty = receivableAgingAccount.HundredTweenty,
                    HundredFifty = receivableAgingAccount.HundredFifty,
                    AboveHundredFifty = receivableAgingAccount.AboveHundredFifty
                });
            }
            return reportList;
        }

        /// <summary>
        /// Returns six band totals for one customer, or for all customers together when customerId
        /// is null. A band adds, for each invoice, its total minus its paid receipt values, plus
        /// the negative remainders of credit notes, so a band can come out negative.
        /// </summary>
        public AgingAccountItem GetReceivableAgingAccount(int? customerId)
        {
            //Minus The Received Sum
            List<Invoice> invoices=new List<Invoice>();
            List<CreditNote> creditNotes = new List<CreditNote>();
            using (var entities = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {
                // This is an Entity SQL filter on the default alias it, so soft-deleted documents
                // are dropped before any other condition applies.
                var invoiceQuery = entities.CreateQuery<Invoice>("[Invoices]").Where("it.Audit.Deleted = False");
                var creditNoteQuery = entities.CreateQuery<CreditNote>("[CreditNotes]").Where("it.Audit.Deleted = False");

                // Include loads each receipt line together with its receipt, because the
                // Receipt.Status checks run in memory after the context is gone.
                var bufferInvoice = invoiceQuery.Where(x => x.Status != InvoiceStatus.Draft && x.Status != InvoiceStatus.Recurring && x.Status != InvoiceStatus.Canceled)
                    .Include("ReceiptLines.Receipt");
                // Only Approved or Received credit notes reduce the balance.
                var bufferCreditNotes = creditNoteQuery.Where(x => x.Status == CreditNoteStatus.Approved || x.Status == CreditNoteStatus.Received)
                    .Include("ReceiptLines.Receipt");
                if (customerId != null)
                {
                    bufferInvoice = bufferInvoice.Where(x => x.CustomerId != null && x.CustomerId.Value == customerId);
                    bufferCreditNotes = bufferCreditNotes.Where(x => x.CustomerId != null && x.CustomerId.Value == customerId);
                }

                invoices = bufferInvoice.ToList();
                creditNotes = bufferCreditNotes.ToList();
            }

            var agingReport=new AgingAccountItem();

            var balanceList = new List<decimal>();
            var startTime = DateTime.Today.AddDays(-1*30);

            // The loop runs with startTime at 30, 60, 90, 120 and 150 days back and stops at 180,
            // so it yields five bands, and the sixth is added after the loop. For example, an
            // invoice dated 45 days ago with a total of 500 and a paid receipt of 200 is not after
            // today-30 but is after today-60, so it adds 300 to Sixty.
            while (DateTime.Today - startTime <= TimeSpan.FromDays(150))
            {
                // The filter keeps everything newer than startTime, so documents dated after today
                // fall into the first band.
                var invoiceBalances = invoices.Where(x => x.Document.Date > startTime);
              
                var creditNoteBalance = creditNotes.Where(x => x.Document.Date > startTime);
              
                var balance = invoiceBalances.Sum(x => x.Currency.Total)
                                - invoiceBalances.Sum(x => x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0);

                // Credit notes count negatively: a receipt enters a note's payments as negative, so a
                // note of 100 with 40 used adds -100 - (-40) = -60 to the band.
                balance += creditNoteBalance.Sum(x =>-x.Currency.Total
                        -x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0);

                // Removing the documents just counted keeps the bands disjoint; without this step,
                // each pass would re-add all newer documents and the bands would become running
                // totals.
                invoices.RemoveAll(x => x.Document.Date > startTime);
                creditNotes.RemoveAll(x=>x.Document.Date>startTime);
                startTime = startTime.AddDays(-1 * 30);

                balanceList.Add(balance);

            }
            // Whatever remains is dated on or before 150 days ago and goes to AboveHundredFifty,
            // computed per document in the same way as the bands.
            var aboveBalance = invoices.Sum(x => x.Currency.Total
                    - x.ReceiptLines.Where(y=>y.Receipt.Status==ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0)
                    +creditNotes.Sum(x=>-x.Currency.Total
                    -x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0);
            balanceList.Add(aboveBalance);

            agingReport.BelowThirty = balanceList[0];
            agingReport.Sixty = balanceList[1];
            agingReport.Ninety = balanceList[2];
            agingReport.HundredTweenty = balanceList[3];
            agingReport.HundredFifty = balanceList[4];
            agingReport.AboveHundredFifty = balanceList[5];
            return agingReport;
        }


        /// <summary>
        /// Single items, collections, deletes and submits all throw, so the report exists only as
        /// rows computed on request.
        /// </summary>
        public ReceivableAgingReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public ReceivableAgingReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<ReceivableAgingReportItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public void Delete(ReceivableAgingReportItem item)
        {
            throw new NotSupportedException();
        }

        public ReceivableAgingReportItem Submit(ReceivableAgingReportItem model)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The query model is ignored: every call rebuilds the report for all customers and sets
        /// only List.
        /// </summary>
        public IResultSet<ReceivableAgingReportItem> Query(QueryModel queryModel)
        {
            var items = GetReceivableAging();
            return new ResultSet<ReceivableAgingReportItem> { List = items };
        }
    }
}
