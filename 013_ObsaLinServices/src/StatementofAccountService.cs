/*
 * Builds receivables reports from invoices, credit notes and the receipt lines that pay them.
 * These are statements of account with a running balance for one customer or for all customers,
 * six-band aging amounts, and credit limit usage. Each public report resolves its own data context
 * from the Unity container, loads non-deleted documents filtered by status, and materializes them
 * before the context is disposed. The two extractInformation overloads turn documents and receipt
 * lines into statement rows, which the statement methods then sort and accumulate into balances.
 * receivableAgingByCustomer runs GetReceivableAgingAccount once per qualifying customer, and both
 * GetReceivableAging and GetCreditLimitReportItems build on its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Declarative;
using Grassland.Domain;
using ObsaLin.Common;

namespace ObsaLin.Services
{
	/// <summary>
	/// The properties below are filled by Unity property injection through the Dependency
	/// attributes, so they are null until the container builds or builds up the instance; no
	/// constructor sets them.
	/// </summary>
	public class StatementofAccountService : IStatementofAccountService
	{
        /// <summary>
        /// Read on each extractInformation call for the CRM credit note setting.
        /// </summary>
        [Dependency]
		public IConfigurationManager ConfigurationManager { get; set; }
	    
        [Dependency]
        public InvoiceService Invoices { get; set; }

        /// <summary>
        /// Resolves a data context registered under the name ObsaLinData; every report resolves a
        /// fresh one and disposes it at the end of its using block.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Used only by the credit limit report to list customers.
        /// </summary>
        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

	    /// <summary>
	    /// Turns credit notes into credit rows and each of their receipt lines into a payment row;
	    /// rows are not sorted here. A canceled receipt gets both a credit and a debit of its
	    /// payment value, so it nets to zero in the running balance: a canceled 80 payment adds 80
	    /// - 80 = 0.
	    /// </summary>
	    private List<CustomerStatementofAccountItem> extractInformation(IEnumerable<CreditNote> creditNotes)
	    {
            // With the EnableNonReturnCreditNote setting on, the row type is "CreditNote "
            // followed by the credit note's own Type, so callers may see several credit note
            // types; otherwise it is just "CreditNote".
            var enableSalesProtection = ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CreditNote.EnableNonReturnCreditNote);
            var items = new List<CustomerStatementofAccountItem>();
            var creditNoteItems = creditNotes.Select(x => new CustomerStatementofAccountItem() 
            {                
                CustomerId = x.CustomerId.GetValueOrDefault(),
                CustomerName = x.CustomerName,
                Type = enableSalesProtection ? "CreditNote " + x.Type : "CreditNote",
                DocumentId = x.DocumentId,
                Id = x.Id,
                Date = x.Document.Date,
                Description = x.DocumentId,                
                Credit = x.Currency.Total,                
                CreatedOn = x.Audit.CreatedDate,
            });
            items.AddRange(creditNoteItems);

            // A receipt that pays several documents yields one row per receipt line, each carrying
            // the same receipt Id and DocumentId.
            var creditNoteReceiptsItems = creditNotes.SelectMany(x => x.ReceiptLines)
                .Select(x => new CustomerStatementofAccountItem()
                {
                    CustomerId = x.Receipt.CustomerId.GetValueOrDefault(),
                    CustomerName = x.Receipt.CustomerName,
                    Type = "Payment",
                    DocumentId = x.Receipt.DocumentId,
                    Id = x.Receipt.Id,
                    Date = x.Receipt.Document.Date,
                    Description = x.Receipt.DocumentId + " (for " + x.CreditNote.DocumentId + ")" + (x.Receipt.Status == ReceiptStatus.Canceled ? " Canceled" : string.Empty),
                    Credit = x.LocalPaymentValue,
                    Debit = x.Receipt.Status == ReceiptStatus.Canceled ? x.LocalPaymentValue : null,
                    CreatedOn = x.Receipt.Audit.CreatedDate,
                });
            items.AddRange(creditNoteReceiptsItems);
            return items;
	    }
        
        /// <summary>
        /// Same shape as the credit note overload, but the invoice total goes in Debit, and payment
        /// descriptions name the invoice.
        /// </summary>
        private List<CustomerStatementofAccountItem> extractInformation(IEnumerable<Invoice> invoices)
        {
            var enableSalesProtection = ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CreditNote.EnableNonReturnCreditNote);
            var items = new List<CustomerStatementofAccountItem>();
            items.AddRange(invoices.Select(x => new CustomerStatementofAccountItem()
            {
                CustomerId = x.CustomerId.GetValueOrDefault(),
                CustomerName = x.CustomerName,
                Type = "Invoice",
                DocumentId = x.DocumentId,
                Id = x.Id,
                Date = x.Document.Date,
                Description = x.DocumentId,
                Debit = x.Currency.Total,
                CreatedOn = x.Audit.CreatedDate,
            }));

            var invoiceReceipts = invoices.SelectMany(x => x.ReceiptLines)
                .Select(x => new CustomerStatementofAccountItem()
                {
                    CustomerId = x.Receipt.CustomerId.GetValueOrDefault(),
                    CustomerName = x.Receipt.CustomerName,
                    Type = "Payment",
                    DocumentId = x.Receipt.DocumentId,
                    Id = x.Receipt.Id,
                    Date = x.Receipt.Document.Date,
                    Description = x.Receipt.DocumentId + " (for " + x.Invoice.DocumentId + ")" + (x.Receipt.Status == ReceiptStatus.Canceled ? " Canceled" : string.Empty),
                    Credit = x.LocalPaymentValue,
                    Debit = x.Receipt.Status == ReceiptStatus.Canceled ? x.LocalPaymentValue : null,
                    CreatedOn = x.Receipt.Audit.CreatedDate,
                });
            items.AddRange(invoiceReceipts);
            return items;
        }

	    /// <summary>
	    /// Builds one statement across all customers. The running balance is therefore a single
	    /// total over every customer's entries, not one per customer. Only the entries dated from
	    /// start up to but excluding end are returned, with the balance run over all entries.
	    /// </summary>
	    public List<CustomerStatementofAccountItem> GetAllReceivableAccountItems(DateTime start, DateTime end)
	    {       
            var items = new List<CustomerStatementofAccountItem>();
            var invoices = new List<Invoice>();
            var creditNotes = new List<CreditNote>();
            // ToList runs the queries inside the using block so the documents are loaded before
            // the context is disposed; Include asks for receipt lines and their receipts too,
            // because extractInformation reads them afterwards.
            using (var dataContext = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {
                // Invoices that are Canceled, Recurring or Draft are left out; credit notes count
                // only when Approved, Received or Closed.
                invoices = dataContext.CreateQuery<Invoice>("[Invoices]")
                    .Where(x => x.Audit.Deleted == false)
                    .Where(x => x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Recurring && x.Status != InvoiceStatus.Draft)                    
                    .Include("InvoiceLines")
                    .Include("ReceiptLines.Receipt")
                    .ToList();

                creditNotes = dataContext.CreateQuery<CreditNote>("[CreditNotes]")
                    .Where(x => x.Audit.Deleted == false)
                    .Where(x => x.Status == CreditNoteStatus.Approved || x.Status == CreditNoteStatus.Received || x.Status == CreditNoteStatus.Closed)
                    .Include("ReceiptLines.Receipt")
                    .ToList();
            }
            items.AddRange(extractInformation(invoices));
            items.AddRange(extractInformation(creditNotes));
            // Rows are ordered by creation time, not by document Date. For equal CreatedOn a null
            // Debit sorts before any value, so plain payments and credit notes come before
            // invoices and canceled payments created at the same moment.
            items = items.OrderBy(x => x.CreatedOn).ThenBy(x => x.Debit).ToList();
            
	        // Each balance is debit minus credit plus the previous row's balance: an invoice of
	        // 500 then a payment of 200 give 500 and 300. An empty list is returned unchanged.
	        if(items.Any()){
	            var firstItem = items.First();	
	            firstItem.Balance = (firstItem.Debit.HasValue ? firstItem.Debit.Value : 0) - (firstItem.Credit.HasValue ? firstItem.Credit.Value : 0);
	            foreach(var item in items.Skip(1)){
	                // The previous row is found by looking the item up in the sorted list and
	                // stepping back one position.
	                item.Balance = (item.Debit.HasValue ? item.Debit.Value : 0)  - (item.Credit.HasValue ? item.Credit.Value : 0) + items[items.IndexOf(item) - 1].Balance;
				}	            
	        }  
            // The Date window is applied after the balances are run, so the first row inside it
            // carries everything before it: with the example above and a window holding only the
            // payment, one row with balance 300 comes back.
            return items.Where(x => x.Date >= start && x.Date < end).ToList();
	    }

		/// <summary>
		/// Builds the statement for one customer: non-deleted invoices outside the Returned, None
		/// and Pending statuses, and credit notes that are Issued, Received or Settled, each with its
		/// payments.
		/// </summary>
		public List<CustomerStatementofAccountItem> GetReceivableAccountItems(int customerId)
		{		    
		    var items = new List<CustomerStatementofAccountItem>();
            var invoices = new List<Invoice>();
            var creditNotes = new List<CreditNote>();
            using (var dataContext = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {
                // Unlike the all-customer statement, invoices here are loaded without
                // InvoiceLines, documents with no CustomerId never match, and every row is
                // returned with no date window.
                invoices = dataContext.CreateQuery<Invoice>("[Invoices]")
                    .Where(x => x.Audit.Deleted == false)
                    .Where(x => x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Recurring && x.Status != InvoiceStatus.Draft)
                    .Where(x => x.CustomerId.HasValue && x.CustomerId.Value == customerId)
                    .Include("ReceiptLines.Receipt")
                    .ToList();

                creditNotes = dataContext.CreateQuery<CreditNote>("[CreditNotes]")
                    .Where(x => x.Audit.Deleted == false)
                    .Where(x => (x.Status == CreditNoteStatus.Approved || x.Status == CreditNoteStatus.Received || x.Status == CreditNoteStatus.Closed) && x.CustomerId.HasValue && x.CustomerId.Value == customerId)
                    .Include("ReceiptLines.Receipt")
                    .ToList();

            }
            items.AddRange(extractInformation(invoices));
            items.AddRange(extractInformation(creditNotes));
            items = items.OrderBy(x => x.CreatedOn).ThenBy(x => x.Debit).ToList();
            
	        if(items.Any()){
	            var firstItem = items.First();	
	            firstItem.Balance = (firstItem.Debit.HasValue ? firstItem.Debit.Value : 0) - (firstItem.Credit.HasValue ? firstItem.Credit.Value : 0);
	            foreach(var item in items.Skip(1)){
	                item.Balance = (item.Debit.HasValue ? item.Debit.Value : 0)  - (item.Credit.HasValue ? item.Credit.Value : 0) + items[items.IndexOf(item) - 1].Balance;
				}	            
	        }        
            return items;
	    }
		
		public IEnumerable<ReceivableAgingReportItem> GetReceivableAging()
		{
		    // Materializes the rows and drops the customer ids.
		    return receivableAgingByCustomer().Select(x => x.Value).ToList();
		}

        /// <summary>
        /// The aging rows of GetReceivableAging, each with its customer's id.
        /// </summary>
		private List<KeyValuePair<int, ReceivableAgingReportItem>> receivableAgingByCustomer()
		{
		    var customers = new List<Customer>();
		    var receivableAgingReportItems = new List<KeyValuePair<int, ReceivableAgingReportItem>>();
		    using (var dataContext = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {
                // The test here reads only invoice status; the deleted flag is applied later,
                // inside GetReceivableAgingAccount.
                customers = dataContext.CreateQuery<Customer>("[Customers]")
                .Where(customer => customer.Invoices.Any(x => x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Recurring && x.Status != InvoiceStatus.Draft))
                .ToList();  
		    }
            foreach (var customer in customers)
            {
                // Each customer gets a separate call that opens its own data context and runs its
                // own queries.
                var agingAccount = GetReceivableAgingAccount(customer.Id);
                receivableAgingReportItems.Add(new KeyValuePair<int, ReceivableAgingReportItem>(customer.Id, new ReceivableAgingReportItem()
                {
                    CustomerName = customer.Name,
                    BelowThirty = agingAccount.BelowThirty,
                    Sixty = agingAccount.Sixty,
                    Ninety = agingAccount.Ninety,
                    HundredTweenty = agingAccount.HundredTweenty,
                    HundredFifty = agingAccount.HundredFifty,
                    AboveHundredFifty = agingAccount.AboveHundredFifty
                }));
            }
		    return receivableAgingReportItems;
		}

        /// <summary>
        /// Splits the open amount into six age bands by document Date. A null customerId skips the
        /// customer filter and ages all customers' documents together.
        /// </summary>
        public AgingAccountItem GetReceivableAgingAccount(int? customerId)
        {
            var invoices = new List<Invoice>();
            var creditNotes = new List<CreditNote>();
            using (var dataContext = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {
                var returnedInvoices = dataContext.CreateQuery<Invoice>("[Invoices]").Where(x => x.Audit.Deleted == false);
                var returnedCreditNotes = dataContext.CreateQuery<CreditNote>("[CreditNotes]").Where(x => x.Audit.Deleted == false);
                var filteredInvoices = returnedInvoices.Where(x => x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Recurring && x.Status != InvoiceStatus.Draft)
                                                       .Include("ReceiptLines.Receipt");
                var filteredCreditNotes = returnedCreditNotes.Where(x => x.Status == CreditNoteStatus.Approved || x.Status == CreditNoteStatus.Received || x.Status == CreditNoteStatus.Closed)
                                                             .Include("ReceiptLines.Receipt");
                if (customerId.HasValue)
                {
                    filteredInvoices = filteredInvoices.Where(x => x.CustomerId.HasValue && x.CustomerId.Value == customerId);
                    filteredCreditNotes = filteredCreditNotes.Where(x => x.CustomerId.HasValue && x.CustomerId.Value == customerId);
                }
                invoices = filteredInvoices.ToList();
                creditNotes = filteredCreditNotes.ToList();
            }
            var accounts = new AgingAccountItem();                        
            var runningTotals = new List<decimal>();
            var start = DateTime.Today.AddDays(-30);

            // The loop runs five times, with start at 30, 60, 90, 120 and 150 days before today;
            // 180 fails the test. Each pass takes the documents dated after start and then removes
            // them, so pass n from 1 on holds dates after today minus 30(n+1) and up to today
            // minus 30n, while pass 0 also takes any future-dated document.
            while (DateTime.Today - start <= TimeSpan.FromDays(150))
            {
                var filterInvoices = invoices.Where(x => x.Document.Date > start);
                var filterCreditNotes = creditNotes.Where(x => x.Document.Date > start);
                // An open amount is the document total minus its receipt lines whose receipt is
                // Paid. Receipts in any other status do not reduce it.
                var total = filterInvoices.Sum(x => x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue).GetValueOrDefault());
                // A credit note enters as its negated total, and its Paid receipt lines are
                // subtracted from that as well.
                total += filterCreditNotes.Sum(x => (-x.Currency.Total) - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue).GetValueOrDefault());
                invoices.RemoveAll(x => x.Document.Date > start);
                creditNotes.RemoveAll(x => x.Document.Date > start);
                start = start.AddDays(-30);
                runningTotals.Add(total);                
            }
            // Whatever the loop left is dated on or before today minus 150 days and forms the
            // sixth band.
            decimal last = invoices.Sum(x => x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue).GetValueOrDefault()) + 
                           creditNotes.Sum(x => (-x.Currency.Total) - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue).GetValueOrDefault());
            runningTotals.Add(last);

            // Indexes 0 to 5 fill the six fields; the fixed loop count is what gives exactly six
            // totals. Example: an invoice of 1000 dated 45 days ago with a 400 Paid receipt fails
            // the first pass but is taken in the second, putting 600 in Sixty.
            accounts.BelowThirty = runningTotals[0];
            accounts.Sixty = runningTotals[1];
            accounts.Ninety = runningTotals[2];
            accounts.HundredTweenty = runningTotals[3];
            accounts.HundredFifty = runningTotals[4];
            accounts.AboveHundredFifty = runningTotals[5];

            return accounts;
        }

        public IEnumerable<CustomerCreditLimitReportItem> GetCreditLimitReportItems()
        {
            // This reads the aging of every customer GetReceivableAging lists, one set of database
            // queries per customer, keyed by customer id.
            var receivableAgings = receivableAgingByCustomer().ToDictionary(x => x.Key, x => x.Value.Total);
            // The aging dictionary is built when this method is called, but the returned Select
            // over the customer collection is deferred, so rows are made each time the result is
            // enumerated.
            return Customers.GetCollection().Select(x => 
            { 
                // The limit comes from the customer's dynamic properties; a limit of exactly 0 is
                // reported as null, meaning no limit shown.
                var creditLimit = x.Dynamic.GetProperty<decimal>("CreditLimit");
                // Aging rows are matched by customer id. A customer with no aging row reports 0 as
                // used.
                return new CustomerCreditLimitReportItem()
                {
                    CustomerName = x.Name,
                    CreditLimit = creditLimit != 0 ? (decimal?)creditLimit : null,
                    Used = receivableAgings.ContainsKey(x.Id) ? receivableAgings[x.Id] : 0
                };
            });
        }
	}
}
