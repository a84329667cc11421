/*
 * Drives the in-memory goods received note list. Filtering runs per item through FilterActions or,
 * for the date choice, through the search override, which compares Document.Date with
 * DateTimeFilter. Picking the date filter shows the date editor through ShowDateRangeFilter. The
 * list reloads whenever a RefreshEvent for goods received notes is published and never offers
 * updating. Like the async list, it opens the note action menu on selection and removes it on
 * leaving.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;

namespace GarbeZo.Applications
{
    public class GoodsReceivedNotesVM : GrasslandCollectionVM<GoodsReceivedNote>
    {
        #region Fields
        bool showDateRangeFilter;
        #endregion

        public GoodsReceivedNotesVM(IEventAggregator eventService)
            : base(eventService)
        {
            DateTimeFilter = new DateTimeFilterVM();
            includes = new string[] { "PurchaseOrder" };
            
            FilterActions = new List<Tuple<Func<GoodsReceivedNote, string, bool>, string>>()
            {
                new Tuple<Func<GoodsReceivedNote, string, bool>, string>((x, y) =>
                {
                    // An empty filter text keeps every note.
                    if (string.IsNullOrEmpty(y))
                    { return true; }
                    // Text that is not a number leaves i at 0, so typing "abc" matches only notes
                    // whose serial is 0.
                    int i = 0;
                    int.TryParse(y, out i);
                    return x.Document.Serial == i;
                },"Goods Received Note No"),
                new Tuple<Func<GoodsReceivedNote, string, bool>, string>((x, y) =>
                {
                    if (string.IsNullOrEmpty(y))
                    { return true; }

                    // Notes without a purchase order always pass this filter instead of
                    // dereferencing the missing order.
                    if (x.PurchaseOrder == null)
                    { return true; }
                    int i = 0;
                    int.TryParse(y, out i);
                    return x.PurchaseOrder.Document.Serial == i;
                },"Purchase Order No"),
                new Tuple<Func<GoodsReceivedNote, string, bool>, string>((x, y) => true,"Goods Received Note Date")
            };
            // Any published refresh for goods received notes reloads the whole list; the handler
            // ignores the item it receives.
            eventService.GetEvent<RefreshEvent<GoodsReceivedNote>>().Subscribe(GoodsReceivedNoteListRefresh);

            // The base status query is generated from the Received and Canceled statuses through
            // GenerateNot.
            query = DocumentStatusQuery.GenerateNot(GoodsReceivedNoteStatus.Received, GoodsReceivedNoteStatus.Canceled);

            includes = new string[] { "CreditNotes" };

        }

        private void GoodsReceivedNoteListRefresh(GoodsReceivedNote item)
        {
            Refresh();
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

        protected override void SelectItem(GoodsReceivedNote item)
        {
            base.SelectItem(item);
            if (item != null && Mode== DisplayMode.View)
            {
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

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A null context skips the base navigation handling entirely.
            if (navigationContext == null)
            { return; }

            base.OnNavigatedTo(navigationContext);
        }

        /// <summary>
        /// Always false, so this list never reports that items can be updated.
        /// </summary>
        public override bool CanUpdate
        {
            get
            {
                return false;
            }
        }

        protected override bool search(GoodsReceivedNote item)
        {
            // With no filter actions every item is shown, whatever filter is selected.
            if( FilterActions==null)
            { return true; }
            // Date filtering bypasses FilterActions, whose date entry always returns true; the
            // range includes FromDate and excludes ToDate, so a note dated exactly at ToDate is
            // left out.
            if (SelectedFilter == "Goods Received Note Date")
            { return item.Document.Date >= DateTimeFilter.FromDate && item.Document.Date < DateTimeFilter.ToDate; }
            return base.search(item);
        }

        public DateTimeFilterVM DateTimeFilter { get; set; }

        public override string SelectedFilter
        {
            get
            {
                return base.SelectedFilter;
            }
            set
            {
                // The date editor is shown only when the chosen label equals the date label
                // exactly.
                base.SelectedFilter = value;
                if (value == "Goods Received Note Date")
                { ShowDateRangeFilter = true; }
                else
                { ShowDateRangeFilter = false; }
            }
        }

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

        #endregion
    }

}
