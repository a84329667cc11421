/*
 * Turns a date range into a document request. OnNavigatedTo reads the documentType and targetType
 * parameters. From them it sets the document type, its spaced display name, the view title and the
 * generator type. Accept copies the filter's dates and display text plus those values into a
 * DocumentViewData, then passes it with the generator type to NavigationService.RequestDocument.
 * Accept relies on an earlier navigation; without one it sends null names and a null type.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    public class GenericReportGeneratorVM : NotificationObject, INavigationAware
    {
        private string viewName;
        private DelegateCommand acceptCommand;

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        public Type DocumentGeneratorType { get; set; }
        public GenericReportGeneratorVM()
        {
            DateTimeFilter = new DateTimeFilterVM();
        }

        public string ViewName
        {
            get
            {
                return viewName;
            }
            set
            {
                viewName = value;
                RaisePropertyChanged(() => ViewName);
            }
        }

        public DateTimeFilterVM DateTimeFilter { get; set; }
        public bool IsBusy
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The command is built on first read and cached, so every binding gets the same instance.
        /// </summary>
        public ICommand AcceptCommand => acceptCommand ?? (acceptCommand = new DelegateCommand(Accept, CanAccept));
        void Accept()
        {
            var data = new DocumentViewData();
            data.Data.Start = DateTimeFilter.FromDate;
            data.Data.End = DateTimeFilter.ToDate;
            data.DocumentName = documentName;
            data.DocumentType = documentType;
            data.Data.DateRange = DateTimeFilter.TextDisplay;
            NavigationService.RequestDocument(DocumentGeneratorType, data);
        }
        bool CanAccept()
        {
            return true;
        }

        /// <summary>
        /// Returning false tells Prism region navigation not to reuse this instance, so each
        /// request gets a fresh view model and a fresh date filter.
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
            if (navigationContext == null)
                return;
            var dt = navigationContext.Parameters["documentType"];
            // A missing or empty parameter leaves the earlier type, name and title as they were.
            if (!string.IsNullOrEmpty(dt))
            {
                documentType = dt;
                documentName = DisplayNameHelper.ToSeparatedWords(dt);
                ViewName = documentName;
            }
            var tt = navigationContext.Parameters["targetType"];
            if (!string.IsNullOrEmpty(tt))
            {
                // Type.GetType returns null for a name it cannot resolve, and an unqualified name
                // resolves only from the calling assembly or mscorlib.
                DocumentGeneratorType = Type.GetType(tt);
            }
        }
    }
}
