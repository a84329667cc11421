/*
 * A date range picker whose accept command resolves a SummaryTextPrinter from the Unity container
 * and prints for the range chosen in DateTimeFilter. The reject command and the navigation
 * callbacks do nothing. IsNavigationTarget returning false means Prism does not reuse an existing
 * instance when navigating here.
 */
using System;

using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Regions;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using ObsaLin.Applications.Retail;
using Grassland.Applications;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class SummarySlipGeneratorVM : NotificationObject, INavigationAware
    {
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        public Type DocumentGeneratorType { get; set; }

        public SummarySlipGeneratorVM()
        {
            // Built in the constructor so that Accept has a filter to read FromDate and ToDate
            // from, as long as nothing assigns null through the public setter.
            DateTimeFilter = new DateTimeFilterVM();
        }

        public string ViewName
        {
            get
            {
                return "Summary Slip Selector";
            }
        }

        public DateTimeFilterVM DateTimeFilter { get; set; }

        public Boolean IsBusy
        {
            get
            {
                return false;
            }
        }

        [AutoCommand]
        void Accept()
        {
            // The printer is looked up from the container only when a print is requested, not
            // injected up front.
            SummaryTextPrinter prt = Container.Resolve<SummaryTextPrinter>();
            prt.Print(DateTimeFilter.FromDate, DateTimeFilter.ToDate, false);
        }

        [AutoCommand]
        void Reject()
        {
        }

        #region Prism NavigationAware Interface

        /// <summary>
        /// Prism region navigation creates a new view instance instead of reusing this one whenever
        /// this returns false.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        string documentType { get; set; }
        string documentName { get; set; }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }
        #endregion
    }
}
