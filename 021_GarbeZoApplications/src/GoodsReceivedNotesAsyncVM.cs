/*
 * Lists goods received notes through the async collection base, loading each note with its
 * purchase order and offering search by note number, purchase order number or note date. Choosing
 * the date search shows a range panel, and Refresh turns that range into the date clause before
 * the base reloads. Selecting a note in view mode opens its action menu, and leaving the page
 * removes it.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;

namespace GarbeZo.Applications
{
    public class GoodsReceivedNotesAsyncVM : GrasslandAsyncCollectionVM<GoodsReceivedNote>
    {
        public GoodsReceivedNotesAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Matches the navigation that the purchase order number search walks through
            // (it.PurchaseOrder.Document.Serial).
            includes = new string[] {  "PurchaseOrder" };
            DateTimeFilter = new DateTimeFilterVM();

            query = null;

            // Each tuple pairs a pattern, with {0} for the user's text, and its label.
            // SelectedQuery and Refresh compare against these labels by exact string, so a renamed
            // label must change there too.
            QueryActions = new List<Tuple<string, string>>()
            {
               new Tuple<string,string>("it.Document.Serial = CAST('{0}' AS System.Int32)","Goods Received Note No"),
               new Tuple<string,string>("it.PurchaseOrder.Document.Serial = CAST('{0}' AS System.Int32)","Purchase Order No"),
               new Tuple<string,string>("it.Document.Date {0}","Goods Received Note Date"),
            };

        }


        #region Overrides
        public override Type ItemEditView
        {
            get
            {
                return typeof(GoodsReceivedNoteEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(GoodsReceivedNoteEditV);
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(GoodsReceivedNoteV);
            }
        }

        protected override void SelectItem(GoodsReceivedNote item)
        {
            base.SelectItem(item);
            if (item != null && Mode== DisplayMode.View)
            {
                // This local hides the inherited query field and only carries the item id to the
                // action view.
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());

                NavigationService.RequestContextualMenu(typeof(GoodsReceivedNoteActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(GoodsReceivedNoteActionV));
        }


        public override string SelectedQuery
        {
            get
            {
                return base.SelectedQuery;
            }
            set
            {
                // The base setter runs first. "Date" is then a placeholder until Refresh builds
                // the range, and any other choice clears the text.
                base.SelectedQuery = value;
                if (value == "Goods Received Note Date")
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


        public DateTimeFilterVM DateTimeFilter { get; set; }

        bool showDateRangeFilter;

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
            // Builds BETWEEN DATETIME'from' AND DATETIME'to' to minute precision, which completes
            // the "it.Document.Date {0}" pattern. It must be set before base.Refresh runs.
            if(SelectedQuery== "Goods Received Note Date")
            { QueryText = string.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTimeFilter.FromDate, DateTimeFilter.ToDate); }
            base.Refresh();
        }
        #endregion
    }
}
