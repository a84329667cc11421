/*
 * Runs a two-way product sync between the local EnterpriseContext and the remote ProductsClient,
 * with each direction enabled by its own configuration flag. Synchronize first copies the
 * configured credentials onto the client. The upload pass then sends local products updated after
 * LastSyncTime through ProductsClient, and the download pass writes remote products updated after
 * it through the local Products service. Both passes set the shared syncSuccess and syncFailed
 * flags, which decide whether the start time of this run is stored.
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
    /// Copies product records between the local database and the remote CRM service, matching them
    /// by ItemCode. LastSyncTime is advanced only when every submitted record succeeded.
    /// </summary>
    public class ProductSynchronizer
    {
        /// <summary>
        /// 产品行为实例
        /// </summary>
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        /// <summary>
        /// 系统配置管理器
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// 产品客户端
        /// </summary>
        [Dependency]
        public StandardClient<Product> ProductsClient { get; set; }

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

            // Failures while reading settings or assigning credentials are discarded, and the run
            // continues with the credentials the client already has.
            try
            {
                var username = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                    .Get<string>(x => x.Synchronization.Username);
                var password = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                    .Get<string>(x => x.Synchronization.Password);

                // Credentials are rewritten only when the configured username differs from the
                // current one, after null checks on each step of the chain.
                if (this.ProductsClient != null
                    && this.ProductsClient.ChannelFactory != null
                    && this.ProductsClient.ChannelFactory.Credentials != null
                    && this.ProductsClient.ChannelFactory.Credentials.UserName != null
                    && this.ProductsClient.ChannelFactory.Credentials.UserName.UserName != username)
                {
                    this.ProductsClient.ChannelFactory.Credentials.UserName.UserName = username;
                    this.ProductsClient.ChannelFactory.Credentials.UserName.Password = password;
                }
            }
            catch { }

            #endregion

            // Read before the context is opened. An unset value comes back as DateTime.MinValue
            // and becomes 30 days before now, so a first run only looks back that far.
            var lastSyncTime = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                .Get<DateTime>(x => x.Synchronization.Product.LastSyncTime);

            if (lastSyncTime == DateTime.MinValue)
            {
                lastSyncTime = DateTime.Now.AddDays(-30);
            }

            // The flag records that at least one record succeeded; syncFailed records that any
            // record failed. When there are no records in either direction it stays false.
            var syncSuccess = false;
            var syncFailed = false;
            var syncStartTime = DateTime.Now;

            using (var context = new EnterpriseContext())
            {
                // sync to server.
                var shouldSyncToServer = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                    .Get<bool>(x => x.Synchronization.Product.SyncToServer);

                if (shouldSyncToServer)
                {
                    // Materialised with ToList before any remote lookup or Submit runs.
                    var toUploadProducts = context.Products.Where(x => x.Audit.UpdatedDate > lastSyncTime)
                        .ToList();

                    toUploadProducts.ForEach(x =>
                    {
                        // Quotes in the item code are escaped so the filter literal stays intact;
                        // if several remote products match, the first one returned is used.
                        var productFound = this.ProductsClient.GetCollection(string.Format("it.ItemCode = '{0}'", EscapeLiteral(x.ItemCode))).FirstOrDefault();

                        // The local key is never sent: Id becomes the matched remote Id, or stays
                        // 0 when nothing matched.
                        x.Id = 0; // override Id.

                        if (productFound != null)
                        {
                            x.Id = productFound.Id;
                        }

                        try
                        {
                            // An exception that escapes the GrasslandPolicy handling lands in the
                            // catch and sets syncFailed, which keeps LastSyncTime where it was,
                            // while the remaining products are still processed.
                            this.ExceptionManager.Process<Product>(() => this.ProductsClient.Submit(x), "GrasslandPolicy");
                            syncSuccess = true;
                        }
                        catch { syncSuccess = false; syncFailed = true; }
                    });
                }

                // sync to client.
                var shouldSyncToClient = this.ConfigurationManager.Set<BusinessAPIConfiguration>()
                       .Get<bool>(x => x.Synchronization.Product.SyncToClient);

                if (shouldSyncToClient)
                {
                    // Seconds precision only, so 08:00:05.900 is sent as 08:00:05.
                    var toDownloadProducts = this.ProductsClient
                        .GetCollection(string.Format("it.Audit.UpdatedDate > DATETIME'{0:yyyy-MM-dd HH:mm:ss}'", lastSyncTime))
                        .ToList();

                    toDownloadProducts.ForEach(x =>
                    {
                        // Matches against the local service by item code, so the downloaded
                        // product gets the local Id or 0.
                        var productFound = this.Products.GetCollection(string.Format("it.ItemCode = '{0}'", EscapeLiteral(x.ItemCode))).FirstOrDefault();

                        x.Id = 0;

                        if (productFound != null)
                        {
                            x.Id = productFound.Id;
                        }

                        try
                        {
                            this.ExceptionManager.Process<Product>(() => this.Products.Submit(x), "GrasslandPolicy");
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
                        .Configure<DateTime>(x => x.Synchronization.Product.LastSyncTime, syncStartTime);
                }
            }
        }

        /// <summary>
        /// Doubles single quotes for the quoted filter literals, so x'y becomes x''y; null passes
        /// through unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
