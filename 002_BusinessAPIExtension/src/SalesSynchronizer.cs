/*
 * Copies sales bills, cash bills and invoices that changed since a stored time from the local
 * store to a remote service, one document kind at a time. Synchronize sets the clients'
 * credentials from configuration, loads the time windows, branch ids and document initials into
 * fields, and builds the filter strings. It then calls each enabled sync method, and those methods
 * read the fields, so they depend on Synchronize having filled them first. Each method reads the
 * matching local documents and resets their ids so the remote side inserts them as new. It remaps
 * product and customer references to remote ids by item code and name, and submits the documents
 * the remote side does not already have. Only sales bills move their stored sync time forward.
 */
using BusinessAPI;
using Grassland;
using Grassland.Client;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using System;
using System.Linq;

namespace BusinessAPIExtension
{
    /// <summary>
    /// Unity fills the [Dependency] properties. The IServiceBase ones read local data by id or by
    /// query string. The matching StandardClient ones run the same kind of queries against the
    /// remote side and submit documents to it.
    /// </summary>
    public class SalesSynchronizer
    {
        /// <summary>
        /// Branch of this installation, used as a condition in the sales bill query; 0 removes that
        /// condition.
        /// </summary>
        private int currentBranchId;
        /// <summary>
        /// Branch id written onto each outgoing sales bill before the duplicate check; 0 keeps each
        /// bill's own BranchId.
        /// </summary>
        private int syncBranchId;
        /// <summary>
        /// Sales bill filter, built in Synchronize from salesBillLastSync and currentBranchId.
        /// </summary>
        private string query;
        /// <summary>
        /// Invoice and cash bill filters: updated after their own last sync time, with a DocumentId
        /// that starts with the configured initial.
        /// </summary>
        private string invoiceQuery;
        private string cashBillQuery;
        /// <summary>
        /// Configured DocumentId prefixes; they select the local documents and also scope the
        /// remote duplicate search by serial.
        /// </summary>
        private string invoiceDocument;
        private string cashBillDocument;
        /// <summary>
        /// Lower bounds of each time window, read from configuration, or 30 days before now when
        /// none is stored.
        /// </summary>
        private DateTime salesBillLastSync;
        private DateTime cashBillLastSync;
        private DateTime invoiceLastSync;

        [Dependency]
        public Grassland.Foundation.IServiceBase<CashBill> CashBills { get; set; }
        [Dependency]
        public Grassland.Foundation.IServiceBase<SalesBill> SalesBills { get; set; }
        [Dependency]
        public Grassland.Foundation.IServiceBase<Invoice> Invoices { get; set; }
        [Dependency]
        public Grassland.Foundation.IServiceBase<Product> Products { get; set; }
        [Dependency]
        public Grassland.Foundation.IServiceBase<Customer> Customers { get; set; }

        [Dependency]
        public Grassland.Foundation.IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public StandardClient<CashBill> CashBillsClient { get; set; }

        [Dependency]
        public StandardClient<SalesBill> SalesBillsClient { get; set; }

        [Dependency]
        public StandardClient<Invoice> InvoicesClient { get; set; }

        [Dependency]
        public StandardClient<Customer> CustomerClient { get; set; }

        [Dependency]
        public StandardClient<Product> ProductClient { get; set; }

        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted query literal; for example,
        /// Al's becomes Al''s. Null is returned as null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void Synchronize()
        {
            try
            {
                // One configured user name and password serve all five remote clients.
                var username = ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Username);
                var password = ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Password);

                // Only CashBillsClient is inspected. If its channel factory exposes a user name
                // credential that differs from the configured one, all five clients get the
                // configured pair; otherwise none of them change.
                if (CashBillsClient != null && CashBillsClient.ChannelFactory != null && CashBillsClient.ChannelFactory.Credentials != null && CashBillsClient.ChannelFactory.Credentials.UserName != null && CashBillsClient.ChannelFactory.Credentials.UserName.UserName != username)
                {
                    CashBillsClient.ChannelFactory.Credentials.UserName.UserName = username;
                    CashBillsClient.ChannelFactory.Credentials.UserName.Password = password;

                    SalesBillsClient.ChannelFactory.Credentials.UserName.UserName = username;
                    SalesBillsClient.ChannelFactory.Credentials.UserName.Password = password;

                    InvoicesClient.ChannelFactory.Credentials.UserName.UserName = username;
                    InvoicesClient.ChannelFactory.Credentials.UserName.Password = password;

                    CustomerClient.ChannelFactory.Credentials.UserName.UserName = username;
                    CustomerClient.ChannelFactory.Credentials.UserName.Password = password;

                    ProductClient.ChannelFactory.Credentials.UserName.UserName = username;
                    ProductClient.ChannelFactory.Credentials.UserName.Password = password;
                }
            }
            catch
            {

            }


            // These settings are read again on every call, so a configuration change takes effect
            // on the next run.
            currentBranchId = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.CurrentBranchId);
            syncBranchId = ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.BranchIdentifier);
            
            salesBillLastSync = ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.SalesBill.LastSyncTime);
            // DateTime.MinValue means no time was ever stored, so the window starts 30 days back.
            // For example, a first run at noon reads everything updated since noon 30 days
            // earlier.
            if (salesBillLastSync == DateTime.MinValue)
            {
                salesBillLastSync = DateTime.Now.AddDays(-30);
            }

            cashBillLastSync = ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.CashBill.LastSyncTime);
            if (cashBillLastSync == DateTime.MinValue)
            {
                cashBillLastSync = DateTime.Now.AddDays(-30);
            }

            invoiceLastSync = ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Invoice.LastSyncTime);
            if (invoiceLastSync == DateTime.MinValue)
            {
                invoiceLastSync = DateTime.Now.AddDays(-30);
            }

            // The format keeps whole seconds only, so a stored 10:00:00.700 becomes 10:00:00. Rows
            // updated later in that same second therefore match again on the next run.
            query = String.Format("it.Audit.UpdatedDate > DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND it.BranchId = {1}", salesBillLastSync, currentBranchId);

            // With branch 0 the sales bill query has no branch condition and covers every branch.
            if (currentBranchId == 0)
            {
                query = String.Format("it.Audit.UpdatedDate > DATETIME'{0:yyyy-MM-dd HH:mm:ss}'", salesBillLastSync);
            }

            invoiceDocument = ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.InvoiceDocumentInitial);
            cashBillDocument = ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.CashBillDocumentInitial);


            // The escaped initial followed by % makes a prefix match on DocumentId. Only cash
            // bills and invoices filter this way; sales bills filter by branch.
            invoiceQuery = String.Format("it.Audit.UpdatedDate > DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND it.Document.DocumentId LIKE '{1}%'", invoiceLastSync, EscapeLiteral(invoiceDocument));

            cashBillQuery = String.Format("it.Audit.UpdatedDate > DATETIME'{0:yyyy-MM-dd HH:mm:ss}' AND it.Document.DocumentId LIKE '{1}%'", cashBillLastSync, EscapeLiteral(cashBillDocument));

            // The kinds run in order: sales bills, then cash bills, then invoices, each only when
            // its Enable setting is true. An exception that escapes one sync method skips the ones
            // after it.
            using (var context = new EnterpriseContext())
            {
                if (ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.SalesBill.Enable))
                {
                    syncSalesBill(context);
                }

                if (ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.CashBill.Enable))
                {
                    syncCashBill(context);
                }

                if (ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Invoice.Enable))
                {
                    syncInvoice(context);
                }
            }
        }

        private void syncSalesBill(EnterpriseContext context)
        {
            // syncSuccess records that a submit worked, and syncFailed that any submit failed;
            // together they decide whether the sync time moves.
            bool syncSuccess = false;
            bool syncFailed = false;
            // Taken before the local read, for the reason given where it is stored.
            var syncStart = DateTime.Now;
            var SalesBillCollection = SalesBills.GetCollection(query, "SalesBillLines", "SalesBillReceipts").ToList();

            var remoteCollection = SalesBillsClient.GetCollection(query, "SalesBillLines", "SalesBillReceipts").ToList();

            // With SyncToServer off, the bills are still read, but nothing is sent and the sync
            // time stays where it was.
            if (ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.SalesBill.SyncToServer))
            {
                SalesBillCollection.ForEach(delegate(SalesBill x)
                {
                    // The override is applied first, so the duplicate lookup below searches the
                    // branch the bill will be filed under remotely.
                    if (syncBranchId != 0)
                    {
                        x.BranchId = syncBranchId;
                    }

                    // A bill counts as already sent when the remote side has one with the same
                    // branch and document serial. Such bills are skipped and do not affect
                    // syncSuccess.
                    var search = SalesBillsClient.GetCollection(String.Format("it.BranchId = {0} AND it.Document.Serial = {1}", x.BranchId, x.Document.Serial)).FirstOrDefault();
                    if (search == null)
                    {
                        // Zeroed ids and foreign keys, plus MarkAsAdded on each line and receipt,
                        // make the remote side insert the whole graph as new rows. Without them it
                        // would use ids that belong to the local store.
                        x.Id = 0;
                        x.SalesBillLines.ToList().ForEach(delegate(SalesBillLine y)
                        {
                            y.Id = 0;
                            y.SalesBillId = 0;
                            y.EntityHandler.MarkAsAdded();

                            // Products are matched by ItemCode, first hit wins. A line whose
                            // product has no remote match is sent with no product.
                            if (y.ProductId != null)
                            {
                                var product = Products.GetItemById(y.ProductId.Value);
                                var searchProduct = ProductClient.GetCollection(String.Format("it.ItemCode = '{0}'", EscapeLiteral(product.ItemCode))).FirstOrDefault();
                                if (searchProduct != null)
                                {
                                    y.ProductId = searchProduct.Id;
                                }
                                else
                                {
                                    y.ProductId = null;
                                }
                            }
                        });

                        x.SalesBillReceipts.ToList().ForEach(delegate(RetailReceipt y)
                        {
                            y.Id = 0;
                            y.EntityHandler.MarkAsAdded();
                        });

                        // Customers are matched by name, first hit wins. When there is no match,
                        // the bill is sent with no customer.
                        if (x.CustomerId != null)
                        {
                            var customer = Customers.GetItemById(x.CustomerId.Value);
                            var searchCustomer = CustomerClient.GetCollection(String.Format("it.Name = '{0}'", EscapeLiteral(customer.Name))).FirstOrDefault();
                            if (searchCustomer != null)
                            {
                                x.CustomerId = searchCustomer.Id;
                            }
                            else
                            {
                                x.CustomerId = null;
                            }
                        }


                        // Submit returning null counts as failure. The sync time advances only
                        // when at least one bill was sent and none failed.
                        try
                        {
                            var result = SalesBillsClient.Submit(x);
                            if (result == null)
                            {
                                throw new ApplicationException();
                            }
                            else
                            {
                                syncSuccess = true;
                            }
                        }
                        catch
                        {
                            syncSuccess = false;
                            syncFailed = true;
                        }
                    }
                });

                if (syncSuccess && !syncFailed)
                {
                    // The stored time is the moment before the bills were read, so changes made
                    // while the loop ran fall inside the next window.
                    ConfigurationManager.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.SalesBill.LastSyncTime, syncStart);
                }
            }
        }

        private void syncCashBill(EnterpriseContext context)
        {
            // Nothing in this method writes CashBill.LastSyncTime, so each run reads from the
            // stored value or from the 30-day default.
            var cashBillCollection = CashBills.GetCollection(cashBillQuery, "CashBillLines", "CashBillReceipts").ToList();

            var remoteCollection = CashBillsClient.GetCollection(cashBillQuery, "CashBillLines", "CashBillReceipts").ToList();

            if (ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.CashBill.SyncToServer))
            {
                // The duplicate search runs before the ids are reset, and the lines, receipts and
                // customer are remapped whether or not a match is found.
                cashBillCollection.ForEach(delegate(CashBill x)
                {
                    // The duplicate check takes the serial under this branch's document initial,
                    // as the bills were picked: another branch's bill may carry the same serial.
                    var search = CashBillsClient.GetCollection(String.Format("it.Document.Serial = {0} AND it.Document.DocumentId LIKE '{1}%'", x.Document.Serial, EscapeLiteral(cashBillDocument)), "CashBillLines").FirstOrDefault();

                    x.Id = 0;
                    // The bill is submitted with an empty DocumentTypeName.
                    x.Document.DocumentTypeName = String.Empty;

                    // Each line gets id 0 and parent id 0 and is marked as added. Its product is
                    // looked up by ItemCode, and the line keeps no product when there is no remote
                    // match.
                    x.CashBillLines.ToList().ForEach(delegate(CashBillLine y)
                    {
                        y.Id = 0;
                        y.CashBillId = 0;
                        y.EntityHandler.MarkAsAdded();

                        if (y.ProductId != null)
                        {
                            var product = Products.GetItemById(y.ProductId.Value);
                            var searchProduct = ProductClient.GetCollection(String.Format("it.ItemCode = '{0}'", EscapeLiteral(product.ItemCode))).FirstOrDefault();
                            if (searchProduct != null)
                            {
                                y.ProductId = searchProduct.Id;
                            }
                            else
                            {
                                y.ProductId = null;
                            }
                        }
                    });

                    x.CashBillReceipts.ToList().ForEach(delegate(CashBillReceipt y)
                    {
                        y.Id = 0;
                        y.EntityHandler.MarkAsAdded();
                    });

                    // Customers are matched by name, first hit wins. Without a match the cash bill
                    // carries no customer.
                    if (x.CustomerId != null)
                    {
                        var customer = Customers.GetItemById(x.CustomerId.Value);
                        var searchCustomer = CustomerClient.GetCollection(String.Format("it.Name = '{0}'", EscapeLiteral(customer.Name))).FirstOrDefault();
                        if (searchCustomer != null)
                        {
                            x.CustomerId = searchCustomer.Id;
                        }
                        else
                        {
                            x.CustomerId = null;
                        }
                    }

                    // When the remote side already has the bill, the local object only takes the
                    // remote id, and nothing is submitted.
                    if (search != null)
                    {
                        x.Id = search.Id;
                    }
                    else
                    {
                        try
                        {
                            // The submit runs under the GrasslandPolicy exception policy. Anything
                            // that policy rethrows is dropped here, so one failing cash bill does
                            // not stop the rest of the loop.
                            ExceptionManager.Process(() => CashBillsClient.Submit(x), "GrasslandPolicy");
                        }
                        catch
                        {

                        }
                    }
                });
            }
        }

        /// <summary>
        /// Follows the cash bill flow for invoices, which have no receipts. Every invoice the query
        /// returns goes through the loop: no SyncToServer setting is read here, and no sync time is
        /// written.
        /// </summary>
        private void syncInvoice(EnterpriseContext context)
        {
            var invoiceCollection = Invoices.GetCollection(invoiceQuery, "InvoiceLines").ToList();

            var remoteCollection = InvoicesClient.GetCollection(invoiceQuery, "InvoiceLines").ToList();

            invoiceCollection.ForEach(delegate(Invoice x)
            {
                // Duplicates are found by serial under the invoice initial. A remote invoice with
                // the same serial and prefix counts as the same document.
                var search = InvoicesClient.GetCollection(String.Format("it.Document.Serial = {0} AND it.Document.DocumentId LIKE '{1}%'", x.Document.Serial, EscapeLiteral(invoiceDocument)), "InvoiceLines").FirstOrDefault();

                // The id is cleared so that a submit inserts a new invoice; if a match was found,
                // the matching id replaces it below.
                x.Id = 0;
                x.Document.DocumentTypeName = String.Empty;

                x.InvoiceLines.ToList().ForEach(delegate(InvoiceLine y)
                {
                    y.Id = 0;
                    y.InvoiceId = 0;
                    y.EntityHandler.MarkAsAdded();

                    // Product references become remote ids by ItemCode, or null when the remote
                    // side has no such item.
                    if (y.ProductId != null)
                    {
                        var product = Products.GetItemById(y.ProductId.Value);
                        var searchProduct = ProductClient.GetCollection(String.Format("it.ItemCode = '{0}'", EscapeLiteral(product.ItemCode))).FirstOrDefault();
                        if (searchProduct != null)
                        {
                            y.ProductId = searchProduct.Id;
                        }
                        else
                        {
                            y.ProductId = null;
                        }
                    }
                });

                // Customers are matched by name, first hit wins. Without a match the invoice
                // carries no customer.
                if (x.CustomerId != null)
                {
                    var customer = Customers.GetItemById(x.CustomerId.Value);
                    var searchCustomer = CustomerClient.GetCollection(String.Format("it.Name = '{0}'", EscapeLiteral(customer.Name))).FirstOrDefault();
                    if (searchCustomer != null)
                    {
                        x.CustomerId = searchCustomer.Id;
                    }
                    else
                    {
                        x.CustomerId = null;
                    }
                }

                // A matched invoice only takes the remote id on the local object and is not sent
                // again.
                if (search != null)
                {
                    x.Id = search.Id;
                }
                else
                {
                    try
                    {
                        // Failures left after the GrasslandPolicy handling are swallowed one
                        // invoice at a time, and the loop continues with the next invoice.
                        ExceptionManager.Process(() => InvoicesClient.Submit(x), "GrasslandPolicy");
                    }
                    catch
                    {

                    }
                }
            });
        }
    }
}
