/*
 * Runs the enabled synchronizers in a fixed order: products, customers, sales bills, then stock.
 * Each is gated by its own Enable flag, read from configuration on every call, and the
 * configuration is saved at the end.
 */
using Grassland.Foundation;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;

namespace BusinessAPIExtension
{
	public class SynchronizationManager
	{
		[Dependency]
		public ProductSynchronizer ProductSynchronizer { get; set; }

		[Dependency]
		public CustomerSynchronizer CustomerSynchronizer { get; set; }

		[Dependency]
		public SalesSynchronizer SalesSynchronizer { get; set; }

		[Dependency]
		public StockSynchronizer StockSynchronizer { get; set; }

		[Dependency]
		public IUnityContainer Container { get; set; }

		[Dependency]
		public IConfigurationManager ConfigurationManager { get; set; }

		public void Synchronize()
		{
			if (this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Product.Enable))
				this.ProductSynchronizer.Synchronize();

			if (this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Customer.Enable))
				this.CustomerSynchronizer.Synchronize();

			if (this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.SalesBill.Enable))
				this.SalesSynchronizer.Synchronize();

			if (this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Stock.Enable))
				this.StockSynchronizer.Synchronize();

			// Runs even when no step is enabled; if a synchronizer throws, this save is skipped
			// and the exception reaches the caller.
			this.ConfigurationManager.Save();
		}
	}
}
