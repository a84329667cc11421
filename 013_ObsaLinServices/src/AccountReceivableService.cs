/*
 * Builds an accounts-receivable due report. It loads open invoices and approved or received credit
 * notes, turns each one into a report row, and then adds customer details and last invoice and
 * payment dates to each customer's rows. Credit notes go in with negated amounts so they offset
 * invoice amounts when summed. Query runs the whole report on every call and returns it unpaged.
 * The single-item, submit, collection and delete members throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;

using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Foundation.DTO;

namespace ObsaLin.Services
{
    public class AccountReceivableService : IServiceBase<AccountDueReportItem>, ICollectionService<AccountDueReportItem>, IDeleteService<AccountDueReportItem>
    {
        /// <summary>
        /// Unity sets these by property injection. The report code reads ConfigurationManager,
        /// CurrencyProcessor and Customers.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        [Dependency]
        public IServiceBase<CreditNote> CreditNotes { get; set; }

        [Dependency]
        public IServiceBase<Invoice> Invoices { get; set; }

        /// <summary>
        /// Maps credit notes to rows with OriginalAmount and AmountRemaining negated. For example,
        /// a credit note totalling 30 with a local balance of 30 gives -30 and -30. Date comes from
        /// Document.Date, but DayPastDue is counted from the note's own Date, in whole days. A Date
        /// 10 days ago gives 10, and a future Date gives a negative value.
        /// </summary>
        private List<AccountDueReportItem> extractInformation(IEnumerable<CreditNote> creditNotes)
        {
            // The flag is read once per call, so every credit note row gets the same label style.
            // When the flag is off the label is "CreditNote"; when on, the type's display name is
            // appended after a space.
            bool enableSalesProtection = ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CreditNote.EnableNonReturnCreditNote);

            List<AccountDueReportItem> list = new List<AccountDueReportItem>();
            IEnumerable<AccountDueReportItem> ieDebts = from x in creditNotes
                                                        select new AccountDueReportItem()
                                                        {
                                                            Id = x.Id,
                                                            CustomerId = x.CustomerId,
                                                            DocumentType = !enableSalesProtection ? "CreditNote": "CreditNote "+x.Type.GetDisplayName(),
                                                            DocumentId = x.DocumentId,
                                                            Date = x.Document.Date,
                                                            OriginalAmount = -x.Currency.Total,
                                                            DayPastDue = (DateTime.Today - x.Date).Days,
                                                            AmountRemaining = -CurrencyProcessor.RetrieveBalance(x).LocalBalance,
                                                            CreatedOn = x.Audit.CreatedDate
                                                        };
            // The query is deferred, so AddRange is what runs the projection and calls
            // RetrieveBalance once for each credit note.
            list.AddRange(ieDebts);
            return list;
        }

        /// <summary>
        /// Maps invoices the same way but keeps amounts positive. An invoice totalling 100 with a
        /// local balance of 40 gives OriginalAmount 100 and AmountRemaining 40.
        /// </summary>
        private List<AccountDueReportItem> extractInformation(IEnumerable<Invoice> invoices)
        {
            List<AccountDueReportItem> list = new List<AccountDueReportItem>();
            IEnumerable<AccountDueReportItem> ieDebts = from x in invoices
                                                        select new AccountDueReportItem()
                                                        {
                                                            Id = x.Id,
                                                            CustomerId = x.CustomerId,
                                                            DocumentType = "Invoice",
                                                            DocumentId = x.DocumentId,
                                                            Date = x.Document.Date,
                                                            OriginalAmount = x.Currency.Total,
                                                            DayPastDue = (DateTime.Today - x.Date).Days,
                                                            AmountRemaining = CurrencyProcessor.RetrieveBalance(x).LocalBalance,
                                                            CreatedOn = x.Audit.CreatedDate
                                                        };
            list.AddRange(ieDebts);
            return list;
        }

        public List<AccountDueReportItem> RetrieveReceivableDueReport()
        {
            List<AccountDueReportItem> ieDebts = new List<AccountDueReportItem>();

            var invoices = new List<Invoice>();
            var creditNotes = new List<CreditNote>();
            // Both document lists are materialized with ToList inside this context. The Include
            // calls bring lines and receipts in with them, so that data is already loaded when the
            // context is disposed.
            using (EnterpriseContext context = new EnterpriseContext())
            {
                // The Entity SQL string drops soft-deleted rows. The lambda also drops Closed
                // invoices, which the last-invoice lookup below keeps.
                var query =
                    context.CreateQuery<Invoice>("[Invoices]").Where("it.Audit.Deleted = False")
                        .Where(x => x.Status != InvoiceStatus.Canceled &&
                                    x.Status != InvoiceStatus.Draft && x.Status != InvoiceStatus.Recurring &&
                                    x.Status != InvoiceStatus.Closed).Include("InvoiceLines").Include("ReceiptLines.Receipt");
                invoices = query.ToList();

                // Only Approved or Received credit notes count as outstanding.
                var cnQuery =
                    context.CreateQuery<CreditNote>("[CreditNotes]").Where("it.Audit.Deleted = False")
                        .Where(x => x.Status == CreditNoteStatus.Approved ||
                                    x.Status == CreditNoteStatus.Received).Include("ReceiptLines.Receipt");
                creditNotes = cnQuery.ToList();
            }

            // Invoice rows come first, then credit note rows, and the returned list keeps that
            // order.
            ieDebts.AddRange(extractInformation(invoices));
            ieDebts.AddRange(extractInformation(creditNotes));
            // Rows with no CustomerId are skipped here and keep empty customer fields. Each
            // customer group costs one customer lookup and a fresh context with two queries.
            ieDebts.Where(x => x.CustomerId.HasValue).GroupBy(x => x.CustomerId.Value).ToList().ForEach(x =>
            {
                // Both dates stay null when the customer has no matching invoice or receipt.
                DateTime? lastInvoiceDate = null;
                DateTime? lastPaymentDate = null;

                Customer customer = Customers.GetItemById(x.Key);

                using (EnterpriseContext context = new EnterpriseContext())
                {
                    // Excludes deleted, cancelled, draft and recurring invoices, and takes the newest
                    // by document date. LastInvoice is then taken from that invoice's own Date, so
                    // it can differ from the date used to choose it.
                    Invoice lastInvoice = context.Invoices.Where(y => y.CustomerId == x.Key && !y.Audit.Deleted && y.Status != InvoiceStatus.Canceled && y.Status != InvoiceStatus.Draft && y.Status != InvoiceStatus.Recurring).OrderByDescending(y => y.Document.Date).FirstOrDefault();
                    if (lastInvoice != null)
                    {
                        lastInvoiceDate = lastInvoice.Date;
                    }

                    // Picks the newest non-deleted receipt that is not cancelled, ordered by
                    // document date; LastPayment takes the receipt's own Date.
                    Receipt lastReceipt = context.Receipts.Where(y => y.CustomerId == x.Key && !y.Audit.Deleted && y.Status != ReceiptStatus.Canceled).OrderByDescending(y => y.Document.Date).FirstOrDefault();
                    if (lastReceipt != null)
                    {
                        lastPaymentDate = lastReceipt.Date;
                    }

                }
                // Every row in the group gets the same name, phone and dates.
                x.ToList().ForEach(y =>
                {
                    y.CustomerName = customer.Name;
                    y.PhoneNumber = customer.PhonePrimary;
                    y.LastInvoice = lastInvoiceDate;
                    y.LastPayment = lastPaymentDate;
                });
            });
            return ieDebts;
        }

        /// <summary>
        /// Single-item lookup is not supported and throws.
        /// </summary>
        public AccountDueReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public AccountDueReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The QueryModel's filters and paging are ignored. The full report is always built and
        /// returned as one page.
        /// </summary>
        public IResultSet<AccountDueReportItem> Query(QueryModel query)
        {
            // This overwrites Includes on the caller's QueryModel object, and the change stays
            // visible to the caller after the call.
            query.Includes = new string[] { "ReceiptLines" };
            List<AccountDueReportItem> ieDebts = new List<AccountDueReportItem>();
            ieDebts.AddRange(RetrieveReceivableDueReport());
            ResultSet<AccountDueReportItem> result = new ResultSet<AccountDueReportItem>();
            result.List = ieDebts;
            // TotalItems is the full row count. PageSize 0 goes with returning every row at once.
            result.TotalItems = ieDebts.Count;
            result.PageSize = 0;
            return result;
        }

        /// <summary>
        /// Submitting is not supported; report rows are only derived from documents.
        /// </summary>
        public AccountDueReportItem Submit(AccountDueReportItem model)
        {
            throw new NotImplementedException();
        }

        #region ICollectionService<AccountDueReportItem> Members

        public IEnumerable<AccountDueReportItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDeleteService<AccountDueReportItem> Members

        /// <summary>
        /// Deleting is not supported and throws.
        /// </summary>
        public void Delete(AccountDueReportItem item)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
