namespace Grassland.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Grassland.Utilities;
    using Microsoft.Practices.Prism.ViewModel;

    /// <summary>
    /// A date range for list filters: one of the day, week, month and year presets (today at
    /// first), or dates set by hand. The range runs from FromDate up to ToDate.
    /// </summary>
    public class DateTimeFilterVM : NotificationObject
    {
        private Tuple<string, DateTime, DateTime> selectedFilter;
        private DateTime fromDate;
        private DateTime toDate;
        private string textDisplay;

        public DateTimeFilterVM()
        {
            Filters = DateTimeFilterHelper.GetDayFilters()
                .Concat(DateTimeFilterHelper.GetWeekFilters())
                .Concat(DateTimeFilterHelper.GetMonthFilters())
                .Concat(DateTimeFilterHelper.GetYearFilters())
                .ToList();
            SelectedFilter = Filters[0];
        }

        public List<Tuple<string, DateTime, DateTime>> Filters { get; private set; }

        /// <summary>Choosing a preset sets the dates and shows the preset's label.</summary>
        public Tuple<string, DateTime, DateTime> SelectedFilter
        {
            get { return selectedFilter; }
            set
            {
                selectedFilter = value;
                RaisePropertyChanged("SelectedFilter");
                if (value == null) return;
                fromDate = value.Item2;
                toDate = value.Item3;
                TextDisplay = value.Item1;
                RaisePropertyChanged("FromDate", "ToDate");
            }
        }

        public DateTime FromDate
        {
            get { return fromDate; }
            set { fromDate = value; Custom(); RaisePropertyChanged("FromDate"); }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set { toDate = value; Custom(); RaisePropertyChanged("ToDate"); }
        }

        public string TextDisplay
        {
            get { return textDisplay; }
            private set { textDisplay = value; RaisePropertyChanged("TextDisplay"); }
        }

        private void Custom()
        {
            selectedFilter = null;
            RaisePropertyChanged("SelectedFilter");
            TextDisplay = string.Format("{0:d} - {1:d}", fromDate, toDate);
        }
    }
}
