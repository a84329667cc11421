/*
 * Pushes local stock quantities to the server's stock records for one configured branch's store.
 * It first copies the configured sync credentials onto the three service clients. Then, if stock
 * sync-to-server is on, it loads the branch, that store's server stocks, all server products and
 * the local products. It matches each local product to a server stock by item code. A differing
 * quantity is updated, and a missing stock record is created when the server knows the product.
 */
using Grassland.Client;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System.Linq;

namespace BusinessAPIExtension
{
	public class StockSynchronizer
	{
		[Dependency]
		public IServiceBase<Stock> Stocks { get; set; }

		[Dependency]
		public IServiceBase<Product> Products { get; set; }

		[Dependency]
		public IConfigurationManager ConfigurationManager { get; set; }

		[Dependency]
		public StandardClient<Stock> StocksClient { get; set; }

		[Dependency]
		public StandardClient<Product> ProductClient { get; set; }

		[Dependency]
		public StandardClient<CompanyBranch> BranchesClient { get; set; }

		public void Synchronize()
		{
			try
			{
				var userName = this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Username);
				var password = this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Password);

				// Credentials are reset only when the configured user name differs from the one
				// already on the stock client; the branch and product clients are updated in the
				// same step and assumed to share that state.
				if (this.StocksClient != null &&
					this.StocksClient.ChannelFactory != null &&
					this.StocksClient.ChannelFactory.Credentials != null &&
					this.StocksClient.ChannelFactory.Credentials.UserName != null &&
					this.StocksClient.ChannelFactory.Credentials.UserName.UserName != userName)
				{
					this.StocksClient.ChannelFactory.Credentials.UserName.UserName = userName;
					this.StocksClient.ChannelFactory.Credentials.UserName.Password = password;

					this.BranchesClient.ChannelFactory.Credentials.UserName.UserName = userName;
					this.BranchesClient.ChannelFactory.Credentials.UserName.Password = password;

					this.ProductClient.ChannelFactory.Credentials.UserName.UserName = userName;
					this.ProductClient.ChannelFactory.Credentials.UserName.Password = password;
				}
			}
			catch { }

			var currentBranchId = this.ConfigurationManager.Set<Grassland.Enterprise.Common.EnterpriseConfiguration>().Get(x => x.Branch.CurrentBranchId);
			var branchIdentifier = this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.BranchIdentifier);
			// When this flag is false, nothing is sent to the server; only the credential step
			// above runs.
			var syncStock = this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Stock.SyncToServer);
			if (syncStock)
			{
				// The branch is looked up by the synchronization-specific branch identifier.
				var branch = this.BranchesClient.GetItemById(branchIdentifier);
				// A branch without a store id has no stock records to target, so the whole upload
				// is skipped.
				if (branch.StoreId != null)
				{
					// The filter string restricts stocks to this branch's store; "Product" names
					// the related data loaded with each stock, which the item-code match below
					// reads.
					var serverStocks = this.StocksClient.GetCollection("it.StoreId = " + branch.StoreId, "Product");
					var serverProducts = this.ProductClient.GetCollection();
					var localProducts = this.Products.GetCollection(null, "Stocks");
					foreach (var product in localProducts)
					{
						// Matching is by item code, not by id; if several server stocks share a
						// code, the first one wins.
						var stock = serverStocks.FirstOrDefault(x => x.Product.ItemCode == product.ItemCode);
						if (stock != null)
						{
							// Only changed quantities cost a call: server 5 and local 8 submits 8,
							// while 8 and 8 submits nothing.
							if (stock.Quantity != product.StockQuantity)
							{
								stock.Quantity = product.StockQuantity;

								this.StocksClient.Submit(stock);
							}
						}
						else
						{
							// Local products whose item code the server does not know are skipped
							// without creating anything.
							if (serverProducts.Any(x => x.ItemCode == product.ItemCode))
							{
								var item = new Stock();
								// The new record points at the server product's Id, found through
								// the same item-code match.
								item.ProductId = serverProducts.First(x => x.ItemCode == product.ItemCode).Id;
								item.Quantity = product.StockQuantity;
								item.StoreId = branch.StoreId;

								this.StocksClient.Submit(item);
							}
						}
					}
				}
			}
		}
	}
}
