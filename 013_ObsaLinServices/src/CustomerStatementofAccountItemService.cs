/*
 * Builds customer receivable statements by turning invoices, credit notes and the receipt lines
 * paid against them into statement entries that carry a running balance.
 * GetAllReceivableAccountItems and GetReceivableAccountItems each load documents from a named data
 * context and pass invoices and credit notes through the two extractInformation overloads. They
 * then sort the combined entries by creation time and then by debit, and accumulate Balance as
 * debit minus credit plus the previous entry's balance. Query picks one of the two by a flag on
 * the query model and wraps the list in a result set. ConfigurationManager decides how credit-note
 * entries are typed, and Container supplies the data context.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using ObsaLin.Common;
using Grassland.Domain;
using System.Linq.Expressions;

namespace ObsaLin.Services
{
    public class CustomerStatementofAccountItemService : IServiceBase<CustomerStatementofAccountItem>, ICollectionService<CustomerStatementofAccountItem>, IDeleteService<CustomerStatementofAccountItem>
    {
        /// <summary>
        /// Read at the start of each extractInformation call for the EnableNonReturnCreditNote
        /// flag, which controls the Type text of credit-note entries.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager
        {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<Invoice> Invoices
        {
            get;
            set;
        }

        /// <summary>
        /// Resolves the data context registered under the name "ObsaLinData" for each statement
        /// query; each resolved context is disposed by the query method's using block.
        /// </summary>
        [Dependency]
        public IUnityContainer Container
        {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<Customer> Customers
        {
            get;
            set;
        }
        /// <summary>
        /// EnableNonReturnCreditNote = true 时，应收对账表数据结构并未改变，但以上的两个函数所生产的应收对账项目需要区分为 “普通退款单（CreditNoteType == CreditNoteType.SalesReturn" 和 ”非退货贷项单 （CreditNoteType == CreditNoteType.NonReturnDebitCreditNote 或者 CreditNoteType == CreditNoteType.SalesProtectionCreditNote）“这两类别.
        /// 通过 CreditNote type 来识别需要如何生产应收对账表对象
        /// </summary>

        private List<CustomerStatementofAccountItem> extractInformation(IEnumerable<CreditNote> creditNotes)
        {
            // 注意，传统的应收账款中， CreditNote 类型中 CustomerId 与 CustomerName 可以有 null 值

            bool enableSalesProtection = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.CreditNote.EnableNonReturnCreditNote);

            // Collects credit-note header entries first and then the payment entries for those
            // notes; callers re-sort the combined list, so this order does not reach the
            // statement.
            List<CustomerStatementofAccountItem> items = new List<CustomerStatementofAccountItem>();

            // One header entry per credit note, with its total in Credit so it lowers the balance;
            // a null CustomerId becomes 0. With the flag on, Type is "CreditNote" followed by a
            // space and the note's Type value, so the kinds of credit note stay distinguishable.
            var items2 = creditNotes.Select(x =>
                                            new CustomerStatementofAccountItem
                                            {
                                                CustomerId = x.CustomerId.GetValueOrDefault(),
                                                CustomerName = x.CustomerName,
                                                Type = enableSalesProtection ? "CreditNote " + x.Type : "CreditNote",
                                                DocumentId = x.DocumentId,
                                                Id = x.Id,
                                                Date = x.Document.Date,
                                                Description = x.DocumentId,
                                                Credit = x.Currency.Total,
                                                CreatedOn = x.Audit.CreatedDate
                                            });
            items.AddRange(items2);

            // Each receipt line on a credit note becomes its own Payment entry, so a receipt split
            // over several documents appears once per line with the same receipt Id. The
            // description names both documents, for example receipt R1 against note C1 gives "R1
            // (for C1)", plus " Canceled" when cancelled. A cancelled receipt gets Debit equal to
            // Credit, so 50 credit and 50 debit leave the balance unchanged while the entry is
            // still listed.
            var items1 = creditNotes.SelectMany(x => x.ReceiptLines).Select(x =>
                                                                    new CustomerStatementofAccountItem
                                                                    {
                                                                        CustomerId = x.Receipt.CustomerId.GetValueOrDefault(),
                                                                        CustomerName = x.Receipt.CustomerName,
                                                                        Type = "Payment",
                                                                        DocumentId = x.Receipt.DocumentId,
                                                                        Id = x.Receipt.Id,
                                                                        Date = x.Receipt.Document.Date,
                                                                        Description = x.Receipt.DocumentId + " (for " + x.CreditNote.DocumentId + ")" + (x.Receipt.Status == ReceiptStatus.Canceled ? " Canceled" : string.Empty),
                                                                        Credit = x.LocalPaymentValue,
                                                                        Debit = x.Receipt.Status != ReceiptStatus.Canceled ? (Decimal?)null : x.LocalPaymentValue,
                                                                        CreatedOn = x.Receipt.Audit.CreatedDate
                                                                    });
            items.AddRange(items1);

            return items;
        }

        /// <summary>
        /// Mirrors the credit-note overload for invoices: the header entry puts the invoice total
        /// in Debit, raising the balance, and each receipt line against the invoice becomes a
        /// Payment entry whose Credit lowers it.
        /// </summary>
        private List<CustomerStatementofAccountItem> extractInformation(IEnumerable<Invoice> invoices)
        {
            bool enableSalesProtection = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.CreditNote.EnableNonReturnCreditNote);

            List<CustomerStatementofAccountItem> items = new List<CustomerStatementofAccountItem>();

            items.AddRange(invoices.Select(x =>
                                           new CustomerStatementofAccountItem
                                           {
                                               CustomerId = x.CustomerId.GetValueOrDefault(),
                                               CustomerName = x.CustomerName,
                                               Type = "Invoice",
                                               DocumentId = x.DocumentId,
                                               Id = x.Id,
                                               Date = x.Document.Date,
                                               Description = x.DocumentId,
                                               Debit = x.Currency.Total,
                                               CreatedOn = x.Audit.CreatedDate
                                           }));

            // Built the same way as the credit-note payment entries, with the description naming
            // the invoice the receipt line was paid against.
            var items1 = invoices.SelectMany(x => x.ReceiptLines).Select(x =>
                                                                new CustomerStatementofAccountItem
                                                                {
                                                                    CustomerId = x.Receipt.CustomerId.GetValueOrDefault(),
                                                                    CustomerName = x.Receipt.CustomerName,
                                                                    Type = "Payment",
                                                                    DocumentId = x.Receipt.DocumentId,
                                                                    Id = x.Receipt.Id,
                                                                    Date = x.Receipt.Document.Date,
                                                                    Description = x.Receipt.DocumentId + " (for " + x.Invoice.DocumentId + ")" + (x.Receipt.Status == ReceiptStatus.Canceled ? " Canceled" : string.Empty),
                                                                    Credit = x.LocalPaymentValue,
                                                                    Debit = x.Receipt.Status != ReceiptStatus.Canceled ? (Decimal?)null : x.LocalPaymentValue,
                                                                    CreatedOn = x.Receipt.Audit.CreatedDate
                                                                });
            items.AddRange(items1);

            return items;
        }

        /// <summary>
        /// The running balance here spans every customer's documents together, not one customer at
        /// a time.
        /// </summary>
        public List<CustomerStatementofAccountItem> GetAllReceivableAccountItems(DateTime start, DateTime end)
        {
            List<CustomerStatementofAccountItem> results = new List<CustomerStatementofAccountItem>();

            List<Invoice> entitiesI = new List<Invoice>();
            List<CreditNote> entitiesC = new List<CreditNote>();
            // Both queries are materialized with ToList inside the using block because the context
            // is disposed when the block ends.
            using (IGrasslandDataContext dataContext = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {

                // Only invoices that are not deleted, cancelled, recurring templates or drafts are
                // included. All dates are read for the running balance; the entries returned are
                // those dated from start up to but excluding end.
                entitiesI = dataContext.CreateQuery<Invoice>("[Invoices]")
                          .Where("it.Audit.Deleted = False")
                          .Where(x => x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Recurring && x.Status != InvoiceStatus.Draft)
                          .Include("InvoiceLines")
                          .Include("ReceiptLines.Receipt")
                          .ToList();

                // Only confirmed, received or allocated credit notes count toward the receivable.
                entitiesC = dataContext.CreateQuery<CreditNote>("[CreditNotes]")
                          .Where("it.Audit.Deleted = False")
                          .Where(x => x.Status == CreditNoteStatus.Approved || x.Status == CreditNoteStatus.Received || x.Status == CreditNoteStatus.Closed)
                          .Include("ReceiptLines.Receipt")
                          .ToList();
            }
            // Invoice and credit-note entries are merged into one list before sorting, so the
            // balance interleaves both document kinds.
            results.AddRange(extractInformation(entitiesI));
            results.AddRange(extractInformation(entitiesC));

            // Sorts by creation time, then by Debit, where a null Debit sorts before any value.
            // Among entries created at the same moment, credit-note headers and uncancelled
            // payments therefore come before invoices and cancelled payments.
            results = results.OrderBy(x => x.CreatedOn).ThenBy(x => x.Debit).ToList();

            // With no entries the list stays empty and no Balance is set.
            if (results.Any())
            {
                var first = results.First();
                // The first entry's balance is just its own debit minus credit, missing values
                // counted as 0; an invoice of 100 starts at 100.
                first.Balance = (first.Debit.HasValue ? first.Debit.Value : 0) - (first.Credit.HasValue ? first.Credit.Value : 0);

                foreach (var item in results.Skip(1))
                {
                    // Each later entry adds its net to the previous entry's Balance: after 100, a
                    // payment credit of 40 gives 60, and a cancelled payment of 40 (debit 40,
                    // credit 40) keeps 60.
                    item.Balance = (item.Debit.HasValue ? item.Debit.Value : 0) - (item.Credit.HasValue ? item.Credit.Value : 0) + results[results.IndexOf(item) - 1].Balance;
                }

            }

            // The range test uses the document Date while the ordering used CreatedOn, so an
            // entry's balance follows creation order even when its document date falls elsewhere.
            return results.Where(x => x.Date >= start && x.Date < end).ToList();
        }

        /// <summary>
        /// Statement for one customer over its whole history with no date filter; documents whose
        /// CustomerId is null are excluded.
        /// </summary>
        public List<CustomerStatementofAccountItem> GetReceivableAccountItems(int customerId)
        {
            List<CustomerStatementofAccountItem> results = new List<CustomerStatementofAccountItem>();

            List<Invoice> entitiesI = new List<Invoice>();
            List<CreditNote> entitiesC = new List<CreditNote>();

            using (IGrasslandDataContext dataContext = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {

                // Unlike the all-customer query, InvoiceLines are not loaded here;
                // extractInformation reads no invoice lines.
                entitiesI = dataContext.CreateQuery<Invoice>("[Invoices]")
                          .Where("it.Audit.Deleted = False")
                          .Where(x => x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Recurring && x.Status != InvoiceStatus.Draft)
                          .Where(x => x.CustomerId.HasValue && x.CustomerId.Value == customerId)
                          .Include("ReceiptLines.Receipt")
                          .ToList();

                entitiesC = dataContext.CreateQuery<CreditNote>("[CreditNotes]")
                          .Where("it.Audit.Deleted = False")
                          .Where(x => (x.Status == CreditNoteStatus.Approved || x.Status == CreditNoteStatus.Received || x.Status == CreditNoteStatus.Closed) && x.CustomerId.HasValue && x.CustomerId.Value == customerId)
                          .Include("ReceiptLines.Receipt")
                          .ToList();
            }

            results.AddRange(extractInformation(entitiesI));
            results.AddRange(extractInformation(entitiesC));

            // Same ordering and running-balance rule as the all-customer statement, here limited
            // to this customer's documents.
            results = results.OrderBy(x => x.CreatedOn).ThenBy(x => x.Debit).ToList();

            if (results.Any())
            {
                var first = results.First();
                first.Balance = (first.Debit.HasValue ? first.Debit.Value : 0) - (first.Credit.HasValue ? first.Credit.Value : 0);

                foreach (var item in results.Skip(1))
                {
                    item.Balance = (item.Debit.HasValue ? item.Debit.Value : 0) - (item.Credit.HasValue ? item.Credit.Value : 0) + results[results.IndexOf(item) - 1].Balance;
                }

            }

            // Every entry is returned, so the last entry's Balance is the customer's net
            // receivable from these documents.
            return results;
        }

        public CustomerStatementofAccountItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }


        public CustomerStatementofAccountItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<CustomerStatementofAccountItem> GetCollection(String query = null, String[] includes = null)
        {

            throw new NotImplementedException();

        }

        public void Delete(CustomerStatementofAccountItem item)
        {
            throw new NotImplementedException();
        }

        public CustomerStatementofAccountItem Submit(CustomerStatementofAccountItem model)
        {
            throw new NotImplementedException();
        }

        public IResultSet<CustomerStatementofAccountItem> Query(QueryModel queryModel)
        {
            var model = queryModel as CustomerStatementofAccountItemQueryModel;

            IEnumerable<CustomerStatementofAccountItem> items;

            // When the flag is set, StartDate and EndDate are used and CustomerId is ignored;
            // otherwise CustomerId is used and the dates are ignored.
            if (model.GetAllReceivableAccountItems)
                items = GetAllReceivableAccountItems(model.StartDate, model.EndDate);
            else
                items = GetReceivableAccountItems(model.CustomerId);




            // Only List is filled on the result set.
            return new ResultSet<CustomerStatementofAccountItem>()
            {
                List = items
            };
        }


        public CustomerStatementofAccountItemQueryModel queryModel
        {
            get;
            set;
        }


    }
}
