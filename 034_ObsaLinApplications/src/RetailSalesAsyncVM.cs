/*
 * List view model for sales bills with two search options: bill serial and sale date range.
 * Choosing Sales Date shows the date-range picker, and Refresh writes the picker's range into
 * QueryText as a BETWEEN clause before the base refresh. Selecting a bill in View mode requests
 * the RetailSalesActionV menu for it, and navigating away removes that menu.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.POSDevice;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using System.Windows;

namespace ObsaLin.Applications
{
    public class RetailSalesAsyncVM : GrasslandAsyncCollectionVM<SalesBill>
    {
        public RetailSalesAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            DateTimeFilter = new DateTimeFilterVM();
            // These labels are the strings the SelectedQuery setter and Refresh compare against,
            // so a label renamed here must be renamed there too.
            QueryActions = new List<Tuple<string, string>>
            {
                new Tuple<string, string>("it.Document.Serial = CAST('{0}' AS System.Int32)", "Sales Bill No"),
                new Tuple<string, string>("it.Document.Date {0}", "Sales Date")
            };
        }
        public DateTimeFilterVM DateTimeFilter { get; set; }

        public override string SelectedQuery
        {
            get
            {
                return base.SelectedQuery;
            }
            set
            {
                base.SelectedQuery = value;

                switch (value)
                {
                    case "Sales Date":
                        // QueryText holds Date only until Refresh overwrites it with the range;
                        // other labels clear it and hide the picker.
                        QueryText = "Date";
                        ShowDateRangeFilter = true;
                        break;
                    default:
                        QueryText = string.Empty;
                        ShowDateRangeFilter = false;
                        break;
                }
            }
        }

        private bool showDateRangeFilter;
        public bool ShowDateRangeFilter
        {
            get
            {
                return showDateRangeFilter;
            }
            set
            {
                showDateRangeFilter = value;
                RaisePropertyChanged(() => ShowDateRangeFilter);
            }
        }

        public override void Refresh()
        {
            if (SelectedQuery == "Sales Date")
            {
                // Each date is formatted to the minute as DATETIME'yyyy-MM-dd HH:mm', so the
                // template reads it.Document.Date BETWEEN one literal AND the other.
                QueryText = string.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTimeFilter.FromDate, DateTimeFilter.ToDate);
            }
            base.Refresh();
        }

        protected override void SelectItem(SalesBill item)
        {
            base.SelectItem(item);

            if (item != null && Mode == DisplayMode.View)
            {
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(RetailSalesActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Paired with SelectItem so the menu does not stay after leaving this view.
            NavigationService.RemoveContextualMenu(typeof(RetailSalesActionV));
        }
    }
}
