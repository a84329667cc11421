/*
 * Collects a date range and a document choice, then turns them into a document request. Prism
 * navigation calls OnNavigatedTo, which reads the documentType and targetType parameters into the
 * name, title, time toggle and generator type. AcceptCommand then packs those values, the range
 * and the filter text into a DocumentViewData and hands it to the navigation service. Unity fills
 * the dependency properties after construction, so the constructor cannot use them.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public class GenericSalesSummaryReportGeneratorVM : NotificationObject, INavigationAware
    {
        private string viewName;
        private DateTime startTime;
        private DateTime endTime;
        private DelegateCommand acceptCommand;

        [Dependency]
        public Grassland.Applications.GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public Grassland.Infrastructure.Navigation.GrasslandNavigationService NavigationService { get; set; }

        public Type DocumentGeneratorType { get; set; }

        public GenericSalesSummaryReportGeneratorVM()
        {
            DateTimeFilter = new Grassland.Infrastructure.DateTimeFilterVM();
            // Both ends get the moment of construction, which gives a zero-length range until they
            // are changed.
            StartTime = DateTime.Now; EndTime = DateTime.Now;
        }

        public string ViewName
        {
            get { return viewName; }
            set { viewName = value; RaisePropertyChanged(() => ViewName); }
        }

        public Grassland.Infrastructure.DateTimeFilterVM DateTimeFilter { get; set; }

        public string DurationDisplay
        {
            // Each end shows the weekday name in parentheses, then year-month-day and the 24-hour
            // time, and the two ends are joined by " - ". Day names follow the current culture.
            get { return StartTime.ToString("(dddd) yyyy-MM-dd HH:mm") + " - " + EndTime.ToString("(dddd) yyyy-MM-dd HH:mm"); }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            // DurationDisplay is computed from both ends, so each setter also announces it;
            // without that, the bound text would go stale.
            set { startTime = value; RaisePropertyChanged(() => StartTime); RaisePropertyChanged(() => DurationDisplay); }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; RaisePropertyChanged(() => EndTime); RaisePropertyChanged(() => DurationDisplay); }
        }

        public bool IsBusy
        {
            get
            {
                return false;
            }
        }

      
        public ICommand AcceptCommand
        {
            // The command is created on first read and then cached, so every binding gets the same
            // instance.
            get { return acceptCommand ?? (acceptCommand = new DelegateCommand(Accept, CanAccept)); }
        }

        private void Accept()
        {
            Grassland.Foundation.DocumentViewData olapFilter = new Grassland.Foundation.DocumentViewData();
            olapFilter.Data.Start = StartTime;
            olapFilter.Data.End = EndTime;
            // documentName and documentType stay null unless OnNavigatedTo has already received a
            // non-empty documentType.
            olapFilter.DocumentName = documentName;
            olapFilter.DocumentType = documentType;

            olapFilter.Data.DateRange = DateTimeFilter.TextDisplay;
            NavigationService.RequestDocument(DocumentGeneratorType, olapFilter);
        }

        private bool CanAccept()
        {
            return true;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false tells Prism not to reuse this instance as the target of a later
            // navigation request.
            return false;
        }

        string documentType { get; set; }

        string documentName { get; set; }

        bool showTime { get; set; }

        public bool ShowTime
        {
            get
            {
                return showTime;                
            }

            set
            {
                showTime = value;
                RaisePropertyChanged(() => ShowTime);
            }
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext == null)
                return;
           

            string temp = navigationContext.Parameters["documentType"];
            if (!string.IsNullOrEmpty(temp))
            {
                documentType = temp;
                // The raw value is kept for the request, and its word-separated form becomes both
                // the display name and the view title.
                documentName = Grassland.Declarative.DisplayNameHelper.ToSeparatedWords(temp);
                ViewName = documentName;
            }
            // ShowTime is switched on only for this exact parameter value.
            if (navigationContext.Parameters["documentType"] == "SalesSummaryReport")
                ShowTime = true;

            temp = navigationContext.Parameters["targetType"];
            if (!string.IsNullOrEmpty(temp))
            {
                // If Type.GetType cannot resolve the name, DocumentGeneratorType becomes null, and
                // Accept passes that null on.
                DocumentGeneratorType = Type.GetType(temp);
            }
        }
    }
}
