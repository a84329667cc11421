/*
 * Builds receivable aging and credit limit reports for customers. GetReceivableAgingAccount loads
 * open invoices and credit notes through a data context resolved from the Unity container. It sums
 * their unpaid balances into six age bands of 30 days each. receivableAgingByCustomer runs that
 * once for each customer who has an open invoice, and both GetReceivableAging and
 * GetCreditLimitReportItems read its rows. The credit limit report pairs each customer's aging
 * total with the credit limit kept as a dynamic property; of the interface members, only Query
 * does work, and the others throw NotSupportedException.
 */
namespace ObsaLin.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::ObsaLin.Common;
    using global::Grassland.Enterprise.Common;
    using global::Grassland.Enterprise.Domain;
    using global::Grassland.Enterprise.Domain.DTO;
    using global::Grassland.Foundation;
    using global::Grassland.Foundation.DTO;
    using Microsoft.Practices.Unity;

    public class CustomerCreditLimitReportItemService : IServiceBase<CustomerCreditLimitReportItem>, ICollectionService<CustomerCreditLimitReportItem>, IDeleteService<CustomerCreditLimitReportItem>
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public InvoiceService Invoices { get; set; }

        /// <summary>
        /// Resolves a new data context named ObsaLinData for each query, which the caller must
        /// dispose.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Supplies the customer list for the credit limit report, including customers that have no
        /// aging row.
        /// </summary>
        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }
        
        /// <summary>
        /// Returns the same rows as receivableAgingByCustomer with the customer ids dropped.
        /// </summary>
        public IEnumerable<ReceivableAgingReportItem> GetReceivableAging()
        {
            return this.receivableAgingByCustomer().Select(x => x.Value).ToList();
        }

        /// <summary>
        /// The aging rows of GetReceivableAging, each with its customer's id.
        /// </summary>
        private List<KeyValuePair<int, ReceivableAgingReportItem>> receivableAgingByCustomer()
        {
            var outputList = new List<KeyValuePair<int, ReceivableAgingReportItem>>();

            List<Customer> customerList = null;

            // The context is disposed before the loop below, so each aging call opens its own
            // context.
            using (IGrasslandDataContext dataContext = Container.Resolve<IGrasslandDataContext>("ObsaLinData"))
            {
                var query = dataContext.CreateQuery<Customer>("[Customers]");

                // Only customers with at least one invoice outside Draft, Canceled and
                // Closed get a row; the rest are left out.
                customerList = query.Where(customer => customer.Invoices.Any(x => x.Status != InvoiceStatus.Draft && x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Closed))
                    .ToList();
            }

            foreach (Customer customer in customerList)
            {
                // Runs a separate invoice and credit note load for each customer, so the number of
                // queries grows with the number of customers.
                var aging = GetReceivableAgingAccount(customer.Id);

                outputList.Add(new KeyValuePair<int, ReceivableAgingReportItem>(customer.Id, new ReceivableAgingReportItem()
                {
                    CustomerName = customer.Name,
                    BelowThirty = aging.BelowThirty,
                    Sixty = aging.Sixty,
                    Ninety = aging.Ninety,
                    HundredTweenty = aging.HundredTweenty,
                    HundredFifty = aging.HundredFifty,
                    AboveHundredFifty = aging.AboveHundredFifty,
                }));
            }

            return outputList;
        }

        /// <summary>
        /// Totals open invoices and printed, received or applied credit notes, less authorised
        /// receipts, into age bands. A null customerId covers every customer.
        /// </summary>
        public AgingAccountItem GetReceivableAgingAccount(int? customerId)
        {
            List<Invoice> allOpenInvoices = new List<Invoice>();
            List<CreditNote> allOpenCreditNotes = new List<CreditNote>();
            {
                // Disposed in the finally block whether or not the queries succeed.
                IGrasslandDataContext invoicesDataContext = Container.Resolve<IGrasslandDataContext>("ObsaLinData");

                try
                {
                    // The string filter drops documents marked deleted before the status filters
                    // are applied.
                    var invoicesQuery = invoicesDataContext.CreateQuery<Invoice>("[Invoices]")
                        .Where("it.Audit.Deleted = False");

                    var creditNotesQuery = invoicesDataContext.CreateQuery<CreditNote>("[CreditNotes]")
                        .Where("it.Audit.Deleted = False");

                    // Receipts are included so the band sums can check each receipt line's receipt
                    // status.
                    var invoicesIncludings = "ReceiptLines.Receipt";
                    var openInvoices = invoicesQuery
                        .Where(x => x.Status != InvoiceStatus.Draft && x.Status != InvoiceStatus.Closed && x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Recurring)
                        .Include(invoicesIncludings);


                    var creditNotesIncludings = "ReceiptLines.Receipt";
                    var clearedCreditNotes = creditNotesQuery
                        .Where(x => x.Status == CreditNoteStatus.Approved || x.Status == CreditNoteStatus.Received || x.Status == CreditNoteStatus.Closed)
                        .Include(creditNotesIncludings);

                    // With a null customerId no filter is added, so documents of every customer,
                    // and those with no customer, are counted.
                    if (customerId != null)
                    {
                        openInvoices = openInvoices.Where(x => x.CustomerId.HasValue && x.CustomerId.Value == customerId);
                        clearedCreditNotes = clearedCreditNotes.Where(x => x.CustomerId.HasValue && x.CustomerId.Value == customerId);
                    }

                    // ToList runs both queries while the context is still open.
                    allOpenInvoices = openInvoices.ToList();
                    allOpenCreditNotes = clearedCreditNotes.ToList();
                }
                finally
                {
                    if (invoicesDataContext != null)
                    {
                        invoicesDataContext.Dispose();
                    }
                }
            }

            var output = new AgingAccountItem();

            List<decimal> dateRanges = new List<decimal>();

            // The loop runs with start at today minus 30, 60, 90, 120 and 150 days. At 180 the gap
            // exceeds 150 and it stops, giving five bands.
            DateTime start = DateTime.Today.AddDays(-30);

            while (DateTime.Today - start <= TimeSpan.FromDays(150))
            {
                // Each pass takes documents dated after start, from what earlier passes left. A
                // document dated 45 days ago is therefore counted in the second band, because it
                // is not after today minus 30 but is after today minus 60.
                var openInvoices = allOpenInvoices.Where(x => x.Document.Date > start);
                var clearedCreditNotes = allOpenCreditNotes.Where(x => x.Document.Date > start);
                // Credit notes count negative: a credit note whose total is 200 with nothing
                // receipted lowers the band by 200. Only receipts in Paid status
                // reduce a balance.
                var targetSum = openInvoices.Sum(x => x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0) +
                    clearedCreditNotes.Sum(x => -x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0);

                // Removing the counted documents keeps them out of later bands and out of the
                // remainder.
                allOpenInvoices.RemoveAll(x => x.Document.Date > start);
                allOpenCreditNotes.RemoveAll(x => x.Document.Date > start);

                start = start.AddDays(-30);

                dateRanges.Add(targetSum);

            }

            // What is left is dated on or before today minus 150 days. The ?? 0 applies to each
            // whole difference, so a document whose difference is null adds 0. An invoice of 500
            // with 200 in paid receipts adds 300.
            var currentSum = allOpenInvoices.Sum(x => x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0) +
                allOpenCreditNotes.Sum(x => -x.Currency.Total - x.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(y => y.LocalPaymentValue) ?? 0);

            dateRanges.Add(currentSum);


            // dateRanges always holds six sums here, five from the loop and one remainder, so
            // indexes 0 to 5 are in range.
            output.BelowThirty = dateRanges[0];
            output.Sixty = dateRanges[1];
            output.Ninety = dateRanges[2];
            output.HundredTweenty = dateRanges[3];
            output.HundredFifty = dateRanges[4];
            output.AboveHundredFifty = dateRanges[5];

            return output;
        }

        public IEnumerable<CustomerCreditLimitReportItem> GetCreditLimitReportItems()
        {
            // Each customer appears once in the aging rows, so ids are unique dictionary keys.
            // Used takes each row's Total.
            var receivableAgings = this.receivableAgingByCustomer().ToDictionary(x => x.Key, x => x.Value.Total);

            // Built lazily by Select. A customer without an aging row gets Used 0, and a stored
            // credit limit of 0 is reported as null.
            return this.Customers.GetCollection()
                .Select(x => new CustomerCreditLimitReportItem()
                    {
                        CustomerName = x.Name,
                        CreditLimit = x.Dynamic.GetProperty<decimal>("CreditLimit") == 0 ? (decimal?)null : x.Dynamic.GetProperty<decimal>("CreditLimit"),
                        Used = receivableAgings.ContainsKey(x.Id) ? receivableAgings[x.Id] : 0m,
                    });
        }

        /// <summary>
        /// Single-item and write operations are not offered; the report is available only as a
        /// whole collection.
        /// </summary>
        public CustomerCreditLimitReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public CustomerCreditLimitReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<CustomerCreditLimitReportItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public void Delete(CustomerCreditLimitReportItem item)
        {
            throw new NotSupportedException();
        }

        public CustomerCreditLimitReportItem Submit(CustomerCreditLimitReportItem model)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// queryModel is not read, so every call returns the full report, unpaged and unfiltered.
        /// </summary>
        public IResultSet<CustomerCreditLimitReportItem> Query(QueryModel queryModel)
        {
            var receivableAgingReports = this.GetCreditLimitReportItems();

            var output = new ResultSet<CustomerCreditLimitReportItem>();
            output.List = receivableAgingReports;

            return output;
        }
    }
}
