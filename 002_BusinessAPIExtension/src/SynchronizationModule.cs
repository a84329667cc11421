/*
 * Prism module that, on start-up, points local settings at the configured server and resolves the
 * synchronization manager. It then runs synchronization on a timer whose interval is configured in
 * minutes. Each tick stops the timer, synchronizes, and restarts it, even after a failure.
 */
using Grassland.Foundation;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using System.Timers;

namespace BusinessAPIExtension
{
	public class SynchronizationModule : IModule
	{
		[Dependency]
		public IUnityContainer Container { get; set; }
		
		/// <summary>
		/// Not injected; Initialize resolves it from the container before first use.
		/// </summary>
		public IConfigurationManager ConfigurationManager { get; set; }

		public SynchronizationManager SynchronizationManager { get; set; }

		[Dependency]
		public ILocalSettingsManager LocalSettingsManager { get; set; }

		private Timer timer;

		public void Initialize()
		{
			this.ConfigurationManager = this.Container.Resolve<IConfigurationManager>();

			// An empty configured address leaves the local settings' existing address unchanged.
			if (!string.IsNullOrEmpty(this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.ServerAddress)))
			{
				this.LocalSettingsManager.ServerAddress = this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.ServerAddress);
			}

			// Resolved after the address is set: its clients take the server address when built.
			this.SynchronizationManager = this.Container.Resolve<SynchronizationManager>();

			timer = new Timer();
			// Minutes become milliseconds: a setting of 5 gives 5 × 60 × 1000 = 300000.
			timer.Interval = this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.SynchronizeInterval) * 60 * 1000;
			timer.Elapsed += timer_Elapsed;

			// When disabled, the timer exists but never starts, so no synchronization runs.
			if (this.ConfigurationManager.Set<BusinessAPIConfiguration>().Get(x => x.Synchronization.Enable))
				timer.Start();
		}

		void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				// Stopping first means no further tick is raised while a run is in progress, and
				// the next interval counts from the restart.
				this.timer.Stop();

				this.SynchronizationManager.Synchronize();
			}
			catch
			{ }
			finally
			{
				// Restarting in finally keeps the schedule going after a failed run.
				this.timer.Start();
			}
		}
	}
}
