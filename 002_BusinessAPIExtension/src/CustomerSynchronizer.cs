/*
 * Copies customer records in both directions between the local EnterpriseContext and the remote
 * CustomersClient, with each direction switched on by its own configuration flag. Synchronize
 * first copies the configured credentials onto the client channel. It then uploads local customers
 * updated after LastSyncTime and downloads remote customers updated after it, writing each record
 * to the opposite side through Submit. Both passes share the syncSuccess and syncFailed flags, and
 * LastSyncTime moves forward only when they allow it, so a failed run repeats the same time
 * window.
 */
using System;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Declarative;
using Grassland.Client;
using System.Linq;

namespace BusinessAPIExtension
{
    /// <summary>
    /// The Dependency attributes make Unity fill these properties by property injection, so they
    /// stay null if an instance is created with new instead of being resolved from the container.
    /// </summary>
    public class CustomerSynchronizer
    {
        /// <summary>
        /// 客户资料行为实例
        /// </summary>
        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        /// <summary>
        /// 系统配置管理器
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// 客户资料客户端
        /// </summary>
        [Dependency]
        public StandardClient<Customer> CustomersClient { get; set; }

        /// <summary>
        /// 异常管理器
        /// </summary>
        [Dependency]
        public Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionManager ExceptionManager { get; set; }

        /// <summary>
        /// 同步
        /// </summary>
        public void Synchronize()
        {
            #region ClientUsernamePassword

            // Any exception while reading the settings or setting the credentials is discarded,
            // and the sync carries on with whatever credentials the client already holds.
            try
            {
                var username = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                    .Get<string>(x => x.Synchronization.Username);
                var password = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                    .Get<string>(x => x.Synchronization.Password);

                // Each link of the chain is checked for null. Credentials are written only when
                // the configured username differs from the one already set, so repeated runs as
                // the same user leave the channel factory untouched.
                if (this.CustomersClient != null
                    && this.CustomersClient.ChannelFactory != null
                    && this.CustomersClient.ChannelFactory.Credentials != null
                    && this.CustomersClient.ChannelFactory.Credentials.UserName != null
                    && this.CustomersClient.ChannelFactory.Credentials.UserName.UserName != username)
                {
                    this.CustomersClient.ChannelFactory.Credentials.UserName.UserName = username;
                    this.CustomersClient.ChannelFactory.Credentials.UserName.Password = password;
                }
            }
            catch { }

            #endregion

            // The flag records that at least one record succeeded; syncFailed records that any
            // record failed. When there are no records in either direction it stays false.
            var syncSuccess = false;
            var syncFailed = false;
            var syncStartTime = DateTime.Now;

            using (var context = new EnterpriseContext())
            {
                var lastSync = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                   .Get<DateTime>(x => x.Synchronization.Customer.LastSyncTime);

                // An unset LastSyncTime reads back as DateTime.MinValue, so the first run looks
                // back 30 days: a run at noon takes records updated after noon 30 days earlier.
                if (lastSync == DateTime.MinValue)
                {
                    lastSync = DateTime.Now.AddDays(-30);
                }

                // sync to server.
                var shouldSyncToServer = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                    .Get<bool>(x => x.Synchronization.Customer.SyncToServer);

                if (shouldSyncToServer)
                {
                    // ToList loads the whole batch before any remote call, so the query has
                    // finished before records are changed and submitted.
                    var toUploadCustomers = context.Customers.Where(x => x.Audit.UpdatedDate > lastSync)
                        .ToList();

                    toUploadCustomers.ForEach(x =>
                    {
                        // Looks up the remote customer with the same name, escaping quotes so the
                        // name stays one literal; when several remote customers share the name,
                        // the first one returned is used.
                        var customerFound = this.CustomersClient.GetCollection(string.Format("it.Name = '{0}'", EscapeLiteral(x.Name))).FirstOrDefault();

                        // The local key is replaced by the matched remote Id, or left at 0 when no
                        // remote customer has this name, so Submit only ever carries a remote Id
                        // or 0.
                        x.Id = 0; // override Id.

                        if (customerFound != null)
                        {
                            x.Id = customerFound.Id;
                        }

                        try
                        {
                            // Submit runs under the GrasslandPolicy exception policy. An exception
                            // that the policy lets through is caught below and sets syncFailed,
                            // which blocks the LastSyncTime update so the whole window is tried
                            // again next run; the loop still moves on to the next record.
                            this.ExceptionManager.Process<Customer>(() => this.CustomersClient.Submit(x), "GrasslandPolicy");
                            syncSuccess = true;
                        }
                        catch { syncSuccess = false; syncFailed = true; }
                    });
                }

                // sync to client.
                var shouldSyncToClient = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                       .Get<bool>(x => x.Synchronization.Customer.SyncToClient);

                if (shouldSyncToClient)
                {
                    // The filter formats lastSync to whole seconds, so a stored time of
                    // 10:15:30.750 is sent as 10:15:30.
                    var toDownloadCustomers = this.CustomersClient
                        .GetCollection(string.Format("it.Audit.UpdatedDate > DATETIME'{0:yyyy-MM-dd HH:mm:ss}'", lastSync))
                        .ToList();

                    toDownloadCustomers.ForEach(x =>
                    {
                        // Mirrors the upload matching, but searches the local service by name, so
                        // a downloaded record takes the local Id or 0 before it is submitted.
                        var customerFound = this.Customers.GetCollection(string.Format("it.Name = '{0}'", EscapeLiteral(x.Name))).FirstOrDefault();

                        x.Id = 0;

                        if (customerFound != null)
                        {
                            x.Id = customerFound.Id;
                        }

                        try
                        {
                            this.ExceptionManager.Process<Customer>(() => this.Customers.Submit(x), "GrasslandPolicy");
                            syncSuccess = true;
                        }
                        catch { syncSuccess = false; syncFailed = true; }
                    });
                }

                // LastSyncTime is set to the start of the run, so a record changed while the sync
                // is running is picked up by the next run.
                if (syncSuccess && !syncFailed)
                {
                    this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                        .Configure<DateTime>(x => x.Synchronization.Customer.LastSyncTime, syncStartTime);
                }
            }
        }

        private void upload(Customer x)
        {
            var customerFound = this.CustomersClient.GetCollection(string.Format("it.Name = '{0}'", EscapeLiteral(x.Name))).FirstOrDefault();

            x.Id = 0; // override Id.

            if (customerFound != null)
            {
                x.Id = customerFound.Id;
            }

            try
            {
                this.ExceptionManager.Process<Customer>(() => this.CustomersClient.Submit(x), "GrasslandPolicy");
            }
            catch { }
        }

        private void download(Customer x)
        {
            var customerFound = this.Customers.GetCollection(string.Format("it.Name = '{0}'", EscapeLiteral(x.Name))).FirstOrDefault();

            x.Id = 0;

            if (customerFound != null)
            {
                x.Id = customerFound.Id;
            }

            try
            {
                this.ExceptionManager.Process<Customer>(() => this.Customers.Submit(x), "GrasslandPolicy");
            }
            catch { }
        }

        /// <summary>
        /// Doubles each single quote so that a'b becomes a''b inside the quoted filter literal.
        /// Null is returned as null, and string.Format writes it as an empty string, which gives a
        /// filter on an empty value.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
