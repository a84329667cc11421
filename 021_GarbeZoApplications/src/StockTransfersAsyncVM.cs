/*
 * Lists stock transfers with their source and destination stores loaded, and filters them by
 * serial number, by store name fragment or by a date range. The SelectedQuery setter fills in
 * QueryText and toggles the date-range panel through ShowDateRangeFilter. Refresh swaps in a
 * BETWEEN expression from DateTimeFilter before reloading. Edit and new views return null, and in
 * view mode a selected transfer gets a contextual action menu that is removed on navigating away.
 */
using System;
using System.Collections.Generic;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Utilities;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;

namespace GarbeZo.Applications
{
    public class StockTransfersAsyncVM : GrasslandAsyncCollectionVM<StockTransfer>
    {
        public DateTimeFilterVM DateTimeFilter { get; set; }

        public StockTransfersAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Store navigations loaded with each transfer, which the Source and Destination
            // clauses below filter on.
            includes = new string[] { "SourceStore", "DestinationStore" };

            DateTimeFilter = new DateTimeFilterVM();

            // The LIKE templates wrap the entered text in % wildcards, so 'north' becomes
            // '%north%' and matches any store name containing it; the date label must match the
            // strings in SelectedQuery and Refresh exactly.
            QueryActions = new List<Tuple<string, string>>
                               {
                                   new Tuple<string, string>("it.Document.Serial = CAST('{0}' AS System.Int32)", "Purchase Order No"),
                                   new Tuple<string, string>("it.SourceStore.Name LIKE '%{0}%'", "Source"),
                                   new Tuple<string, string>("it.DestinationStore.Name LIKE '%{0}%'", "Destination"),
                                   new Tuple<string, string>("it.Document.Date {0}", "Stock Transfer Date"),
                               };
        }

        public override Type ItemEditView
        {
            get
            {
                // Returns no view type for editing; ItemNewView does the same, leaving
                // StockTransferV as the only item view this class names.
                return null;
            } 
        }

        public override Type ItemNewView
        {
            get
            {
                return null;
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(StockTransferV);
            }
        }

        protected override void SelectItem(StockTransfer item)
        {
            // Base handling runs first; the menu is requested only for a non-null item while Mode
            // is DisplayMode.View, so other modes get no action menu.
            base.SelectItem(item);
            if (item != null)
            {
                if (Mode == DisplayMode.View)
                {
                    var query = new UriQuery();
                    query.Add("id", item.Id.ToString());
                    NavigationService.RequestContextualMenu(typeof(StockTransferActionV), query);
                }
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removes the menu requested in SelectItem once this view is left.
            NavigationService.RemoveContextualMenu(typeof(StockTransferActionV));
        }

        public override string SelectedQuery
        {
            get
            {
                return base.SelectedQuery;
            }
            set
            {
                base.SelectedQuery = value;
                // Choosing the date label seeds a placeholder and shows the range; any other label
                // clears QueryText and hides it.
                if (value == "Stock Transfer Date")
                {
                    QueryText = "Date";
                    ShowDateRangeFilter = true;
                }
                else
                {
                    QueryText = string.Empty;
                    ShowDateRangeFilter = false;
                }
            }
        }

        /// <summary>
        /// Backing field for the hand-written property below, whose setter raises a change
        /// notification on every assignment, even when the value is unchanged.
        /// </summary>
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
            // Rebuilds QueryText from DateTimeFilter at minute precision just before reloading, so
            // edits to the range take effect on each refresh.
            if (SelectedQuery == "Stock Transfer Date")
                QueryText = string.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTimeFilter.FromDate, DateTimeFilter.ToDate);
            base.Refresh();
        }
    }
}
