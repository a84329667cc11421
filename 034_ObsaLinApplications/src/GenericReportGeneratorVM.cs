namespace ObsaLin.Applications
{
    using Grassland.Applications;
    using Grassland.Declarative;
    using Grassland.Foundation;
    using Grassland.Infrastructure;
    using Grassland.Infrastructure.Navigation;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Unity;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Represents view model for generic report generator form.
    /// </summary>
    public class GenericReportGeneratorVM : NotificationObject, INavigationAware
    {
        private string viewName;
        private DelegateCommand acceptCommand;

        /// <summary>
        /// Initalizes a new instance of the <see cref="GenericReportGeneratorVM"/> class.
        /// </summary>
        public GenericReportGeneratorVM()
        {
            // Created here so Accept can always read a date range even if none is chosen.
            this.DateTimeFilter = new DateTimeFilterVM();
        }

        /// <summary>
        /// Gets or sets the interaction service.
        /// </summary>
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        /// <summary>
        /// Gets or sets the unity dependency injection container.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the unity dependency injection navigation service.
        /// </summary>
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        /// <summary>
        /// Gets or sets the document generator type.
        /// </summary>
        public Type DocumentGeneratorType { get; set; }

        /// <summary>
        /// Gets or sets the view name.
        /// </summary>
        public string ViewName
        {
            get { return this.viewName; }
            set
            {
                this.viewName = value;
                this.RaisePropertyChanged(() => this.ViewName);
            }
        }

        /// <summary>
        /// Gets or sets date time filter.
        /// </summary>
        public DateTimeFilterVM DateTimeFilter { get; set; }

        /// <summary>
        /// Gets a valud if the module is busy, used for progress indicator purposes.
        /// </summary>
        public bool IsBusy
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the accept command.
        /// </summary>
        public ICommand AcceptCommand
        {
            // Created lazily once; CanAccept always returns true, so the command is always
            // enabled.
            get { return this.acceptCommand ?? (this.acceptCommand = new DelegateCommand(this.Accept, this.CanAccept)); }
        }

        /// <summary>
        /// Accepts command.
        /// </summary>
        private void Accept()
        {
            // The range, its display text and the document name and type chosen on navigation are
            // passed to the generator type set from "targetType".
            var viewData = new DocumentViewData();
            viewData.Data.Start = this.DateTimeFilter.FromDate;
            viewData.Data.End = this.DateTimeFilter.ToDate;
            viewData.DocumentName = this.documentName;
            viewData.DocumentType = this.documentType;
            viewData.Data.DateRange = this.DateTimeFilter.TextDisplay;

            this.NavigationService.RequestDocument(this.DocumentGeneratorType, viewData);
        }

        /// <summary>
        /// Determines whether can accept command.
        /// </summary>
        /// <returns>Returns true if can accept command.</returns>
        private bool CanAccept()
        {
            return true;
        }

        /// <summary>
        /// Determines whether is navigation target.
        /// </summary>
        /// <param name="navigationContext">Navigation context.</param>
        /// <returns>Returns true if is navigation target for the navigation context.</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new instance for every navigation instead of
            // reusing this one.
            return false;
        }

        /// <summary>
        /// Gets or sets the document type.
        /// </summary>
        private string documentType { get; set; }

        /// <summary>
        /// Gets or sets the document name.
        /// </summary>
        private string documentName { get; set; }

        /// <summary>
        /// Performs task when navigated from.
        /// </summary>
        /// <param name="navigationContext">Represents the navigation context.</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Performs task when navigated to.
        /// </summary>
        /// <param name="navigationContext">Represents the navigation context.</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext == null)
            {
                return;
            }

            // Parameters absent from the navigation keep their previous values on this instance.
            var documentType = navigationContext.Parameters["documentType"];
            if (!string.IsNullOrEmpty(documentType))
            {
                this.documentType = documentType;
                // The display name is derived from the type name, e.g. "CreditNote" becomes
                // separated words for the title.
                this.documentName = DisplayNameHelper.ToSeparatedWords(documentType);
                this.ViewName = this.documentName;
            }

            var targetType = navigationContext.Parameters["targetType"];
            if (!string.IsNullOrEmpty(targetType))
            {
                // Type.GetType returns null when the name cannot be resolved, so an unqualified
                // name from another assembly leaves the generator type null.
                this.DocumentGeneratorType = Type.GetType(targetType);
            }
        }
    }
}
