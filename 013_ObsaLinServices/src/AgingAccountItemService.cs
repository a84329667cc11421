/*
 * Builds a receivables aging summary for open invoices and for approved, received or closed credit
 * notes, grouped by document date into 30-day bands. GetReceivableAgingAccount loads those
 * documents, optionally for one customer, and then takes one band at a time off the in-memory
 * lists. GetItem reaches it by parsing its string id as a customer id. Every other interface
 * member throws NotSupportedException.
 */
using Grassland.Enterprise;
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
using System.Web;
using System.Net.Http;
using AutoMapper;
using ObsaLin.Common;
using Grassland.Declarative;

namespace ObsaLin.Services
{
    public class AgingAccountItemService : IServiceBase<AgingAccountItem>, ICollectionService<AgingAccountItem>, IDeleteService<AgingAccountItem>
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public InvoiceService Invoices { get; set; }

        /// <summary>
        /// Used to resolve a new named data context on each aging call.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        /// <summary>
        /// A null customerId leaves out the customer filter, so documents of all customers are aged
        /// together.
        /// </summary>
        public AgingAccountItem GetReceivableAgingAccount(int? customerId)
        {
            List<Invoice> invoices;
            List<CreditNote> creditNotes;
            // Both lists are loaded inside the using block, before the context is disposed. The
            // Include of ReceiptLines.Receipt loads receipts along with the documents, so the
            // later sums run in memory.
            using (var db = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {
                // Soft-deleted rows are filtered out with a query-language string before the typed
                // filters are applied.
                var invs = db.CreateQuery<Invoice>("[Invoices]").Where("it.Audit.Deleted = False");
                var cns = db.CreateQuery<CreditNote>("[CreditNotes]").Where("it.Audit.Deleted = False");
                IQueryable<Invoice> invsA = invs.Where(x => x.Status != InvoiceStatus.Draft && x.Status != InvoiceStatus.Closed && x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Recurring).Include("ReceiptLines.Receipt");
                IQueryable<CreditNote> cnsA = cns.Where(x => x.Status == CreditNoteStatus.Approved || x.Status == CreditNoteStatus.Received || x.Status == CreditNoteStatus.Closed).Include("ReceiptLines.Receipt");
                if (customerId != null)
                {
                    // Documents with no customer drop out whenever a customer is requested.
                    invsA = invsA.Where(x => x.CustomerId != null && x.CustomerId.Value == customerId);
                    cnsA = cnsA.Where(x => x.CustomerId != null && x.CustomerId.Value == customerId);
                }
                invoices = invsA.ToList();
                creditNotes = cnsA.ToList();
            }
            AgingAccountItem item = new AgingAccountItem();
            List<decimal> totals = new List<decimal>();
            // Five passes with start at 30, 60, 90, 120 and 150 days back, since the loop stops
            // once start is more than 150 days ago. With the remainder after the loop, that yields
            // exactly six totals, which the band assignments below index as 0 to 5.
            for (DateTime start = DateTime.Today.AddDays(-30); DateTime.Today - start <= TimeSpan.FromDays(150); start = start.AddDays(-30))
            {
                // The comparison is strict, so a document dated exactly on start falls into the
                // next, older band.
                var invoicesL = invoices.Where(x => x.Document.Date > start);
                var creditNotesL = creditNotes.Where(x => x.Document.Date > start);
                // Outstanding amount is the total minus LocalPaymentValue of paid receipt lines.
                // For example, 1000 with 400 paid gives 600. The ?? 0 binds to the whole
                // difference, so a null result counts as 0. Credit notes count their total as
                // negative.
                decimal total = invoicesL.Sum(x => x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0);
                total += creditNotesL.Sum(x => -x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0);
                // Removing the counted documents keeps each one in a single band. Without it, the
                // later and wider Date > start filters would count the newer documents again.
                invoices.RemoveAll(x => x.Document.Date > start);
                creditNotes.RemoveAll(x => x.Document.Date > start);
                totals.Add(total);
            }
            //rest
            decimal rest = invoices.Sum(x => x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0);
            rest += creditNotes.Sum(x => -x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0);
            totals.Add(rest);

            item.BelowThirty = totals[0];
            item.Sixty = totals[1];
            item.Ninety = totals[2];
            item.HundredTweenty = totals[3];
            item.HundredFifty = totals[4];
            item.AboveHundredFifty = totals[5];

            return item;
        }

        public AgingAccountItem GetItem(string id, string[] includes = null)
        {
            // int.Parse throws on a non-numeric id. From here a customer is always given, so the
            // all-customers path is never used.
            return GetReceivableAgingAccount(int.Parse(id));
        }

        public AgingAccountItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<AgingAccountItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public void Delete(AgingAccountItem item)
        {
            throw new NotSupportedException();
        }

        public AgingAccountItem Submit(AgingAccountItem model)
        {
            throw new NotSupportedException();
        }

        public IResultSet<AgingAccountItem> Query(QueryModel queryModel)
        {
            throw new NotSupportedException();
        }
    }
}
