/*
 * Runs first-time data preparation when the module loads. A task reads the DataPreparation flag
 * from GrasslandConfiguration, and a continuation on the caller's synchronization context acts on
 * the result. If the flag is not set, the company setup wizard is shown. Cancelling it closes the
 * application, while finishing it saves the flag and re-registers the navigation menu view. If the
 * flag is set and authentication is on, a standalone install with no unlocked users gets a setup
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Services;
using Grassland.Infrastructure.Navigation;
using System.Threading.Tasks;

namespace ObsaLin.Applications
{
	public class DataPreparationModule : IModule
	{
		/// <summary>
		/// Unity container
		/// </summary>
		[Dependency]
		public IUnityContainer Container { get; set; }

		/// <summary>
		/// Event aggregator for PubSub events
		/// </summary>
		[Dependency]
		public IEventAggregator EventService { get; set; }

		/// <summary>
		/// Exception Handling Block
		/// </summary>
		[Dependency]
		public ExceptionManager ExceptionManager { get; set; }

		[Dependency]
		public IRegionManager RegionManager { get; set; }

		[Dependency]
		public ILocalSettingsManager LocalSettingsManager { get; set; }

		[Dependency]
		public IServiceBase<User> Users { get; set; }

		[Dependency]
		public IGrasslandSecurityGuard SecurityGuard { get; set; }

		public void Initialize()
		{
			Logger.Write("Initializing Data Preparation Module", "Info");
			try
			{
				// The task yields the inverse of the stored flag, so true means preparation has
				// not been done yet.
				Task<bool> proceedSetup = Task<bool>.Factory.StartNew(delegate()
				{
					var configurationSource = Container.Resolve<IConfigurationManager>();
					return !configurationSource.Set<GrasslandConfiguration>().Get<bool>(x => x.DataPreparation);
				});

				// The continuation runs on the synchronization context that is current when
				// Initialize is called, so the dialog and region changes happen there rather than
				// on the task's thread.
				proceedSetup.ContinueWith(delegate(Task<bool> setupTask)
				{
					if (setupTask.Result)
					{
						var documentService = Container.Resolve<GrasslandDocumentService>();
						documentService.PrepareDocumentControls();
						var mainWindowService = Container.Resolve<IMainWindowService>();
						mainWindowService.CancelUpdate();

						var setupWizard = Container.Resolve<CompanySetupWizard>();
						var isFinished = setupWizard.ShowDialog();

						// ShowDialog returns a nullable bool, and both null and false count as not
						// finished and end the application.
						if (isFinished == null || !isFinished.Value)
						{
							EventService.GetEvent<CloseApplicationEvent>().Publish(null);
						}
						else
						{

							var configurationSource = Container.Resolve<IConfigurationManager>();
							// The flag is saved only after a finished wizard, so a cancelled run
							// shows the wizard again on the next start.
							configurationSource.Set<GrasslandConfiguration>().Configure(x => x.DataPreparation, true);
							configurationSource.Save();
							rebuildMenu();
						}
					}
					else
					{
						if (!setupTask.Result && !LocalSettingsManager.NoAuthentication)
						{
							// A setup user is created only when the user collection holds no user
							// that is not locked out, which includes an empty collection.
							if (LocalSettingsManager.IsStandalone && !Users.GetCollection(null, null).Any(x => !x.IsLockedOut))
							{
								SecurityGuard.CreateUser("setupuser", "PASSWORD_PLACEHOLDER", null);
							}
						}
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());
			}
			catch (Exception ex)
			{
				// This handler sees only exceptions raised while starting the task or scheduling
				// the continuation, because the continuation itself runs later.
				ExceptionManager.HandleException(ex, "GrasslandPolicy");
			}
			Logger.Write("Finished Data Preparation Module", "Info");
		}

		private void rebuildMenu()
		{
			// The shell's menu view (007 Grassland.MenuV); this module cannot reference the shell.
			var menuV = Type.GetType("Grassland.MenuV, Grassland");
			// SingleOrDefault throws if the region holds more than one view of the menu type.
			var previouMenu = RegionManager.Regions["NavigationRegion"].Views.SingleOrDefault(x => menuV.IsInstanceOfType(x));
			if (previouMenu != null)
				RegionManager.Regions["NavigationRegion"].Remove(previouMenu);

			// The region is checked again after the removal, so the menu type is registered only
			// when no instance of it remains.
			if (!RegionManager.Regions["NavigationRegion"].Views.Any(x => menuV.IsInstanceOfType(x)))
				RegionManager.RegisterViewWithRegion("NavigationRegion", menuV);
		}
	}
}
