/*
 * Sets up the point-of-sale entry points in Prism modules. MYPOSSetupModule registers the setup
 * wizard pages. POSModule adds the POS ribbon group to the main tab service, either at once or
 * after checking the retail setting. Its view model's commands open the sales register, print
 * today's summary slip or open Android setup. All parts resolve their collaborators from the
 * shared Unity container.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Threading.Tasks;

using Grassland.Tabs;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Events;
using ObsaLin.Applications;
using Grassland.Foundation;
using Grassland.Declarative;
using ObsaLin.Common;
using System.Linq.Expressions;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ObsaLin.Applications.Retail;

namespace Grassland.Business.MY
{
    public class MYPOSSetupModule : IModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        public void Initialize()
        {
            Logger.Write("Start MYPOSSetup", "Performance");

            // Each resolve of IWizardPages gets a new WizardPages, built with its form from the
            // container.
            Container.RegisterType<IWizardPages, WizardPages>();

            Logger.Write("End MYPOSSetup", "Performance");
        }
    }

    public class POSActionGroupV: ActionGroupV
    {
        /// <summary>
        /// The view model comes in through the constructor, so resolving this view from Unity also
        /// builds its view model.
        /// </summary>
        public POSActionGroupV(POSActionGroupVM vm)
        {
            DataContext = vm;
        }
    }

    [AutoCommands]
    public class POSActionGroupVM : ActionGroupVM
    {
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        public POSActionGroupVM()
        {
            Name = "POS"; 
        }

        [GrasslandActionTab("Start POS", Icon = "Desktop", Color = "#0066CC")]
        [AutoCommand]
        public void POS()
        {
            var configurationManager = Container.Resolve<IConfigurationManager>();
            // This configuration value decides between a full-screen register and a register
            // opened inside the shell's navigation.
            if (configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Retail.FullScreenRegisterView))
            {
                // The register view type is published as an event instead of being navigated to,
                // so a full-screen host handles showing it.
                EventService.GetEvent<ShowFullScreenEvent>().Publish(new System.Tuple<object, int>(typeof(SalesRegisterV), 0));
            }
            else
            {
                NavigationService.RequestNavigate(typeof(SalesRegisterV));
            }
        }

        [AutoCommand]
        [GrasslandActionTab("SummarySlip", Icon="FileText")]
        public void SummarySlip()
        {
            var printer = Container.Resolve<SummaryTextPrinter>();
            // The range is one day, from today's midnight to the following midnight.
            printer.Print(System.DateTime.Today, System.DateTime.Today.AddDays(1), false);
        }

        [AutoCommand]
        [GrasslandActionTab("Android", Icon = "Android", Color="#A4C639")]
        public void Android()
        {
            NavigationService.RequestWork(typeof(AndroidSetupV));  
        }  
    }

    public class POSModule : IModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// This property has no Dependency attribute, so Unity leaves it unset and it gets its
        /// value only in the standalone branch of Initialize.
        /// </summary>
        public IConfigurationManager ConfigurationManager
        {
            get;
            set;
        }

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        public void Initialize()
        {
            Logger.Write("Start POS Module", "Performance");

            // Only standalone installs wait on the retail Enable setting; other installs always
            // get the POS ribbon group.
            if (LocalSettingsManager.IsStandalone)
            {
                // The configuration manager is resolved on a background task so that Initialize
                // can return without waiting for it.
                Task.Factory.StartNew(() =>
                {
                    ConfigurationManager = Container.Resolve<IConfigurationManager>();
                    Logger.Write("POS Module resolved configuration manager", "Performance");
                }).ContinueWith(x =>
                {
                    if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(y => y.Retail.Enable))
                    {
                        var view = Container.Resolve<POSActionGroupV>();
                        var mainTabService = Container.Resolve<MainTabService>();
                        mainTabService.RibbonGroups.Add(view);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                var view = Container.Resolve<POSActionGroupV>();
                var mainTabService = Container.Resolve<MainTabService>();
                mainTabService.RibbonGroups.Add(view);
            }  
            Logger.Write("End POS Module", "Performance");
        }
    }
}
