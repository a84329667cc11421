/*
 * List view model for delivery notes that offers three search options: note serial, invoice serial
 * and note date range. Choosing the date option shows a date-range picker, and Refresh turns the
 * picker's FromDate and ToDate into a BETWEEN clause in QueryText before the base refresh runs.
 * Selecting a note in View mode opens its action menu, which is removed on navigating away, and
 * ViewInvoiceCommand navigates from a note to its invoice.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.POSDevice;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using Grassland.Infrastructure;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class DeliveryNotesAsyncVM : GrasslandAsyncCollectionVM<DeliveryNote>
    {
        public DeliveryNotesAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            includes = new[] { "Invoice" };
            DateTimeFilter = new DateTimeFilterVM();

            query = null;
            // Each tuple pairs an Entity SQL template with its label; the label is the value
            // SelectedQuery receives and is compared against in the setter and in Refresh. The
            // serial templates cast the quoted {0} text to Int32.
            QueryActions = new List<Tuple<string, string>>
            {
                new Tuple<string, string>("it.Document.Serial = CAST('{0}' AS System.Int32)", "Delivery Note No"),
                new Tuple<string, string>("it.Invoice.Document.Serial = CAST('{0}' AS System.Int32)", "Invoice No"),
                new Tuple<string, string>("it.Document.Date {0}", "Delivery Note Date")
            };
        }

        public override Type ItemEditView
        {
            get { return typeof(DeliveryNoteEditV); }
        }

        public override Type ItemNewView
        {
            get { return typeof(DeliveryNoteEditV); }
        }

        public override Type ItemDetailView
        {
            get { return typeof(DeliveryNoteV); }
        }

        protected override void SelectItem(DeliveryNote item)
        {
            base.SelectItem(item);

            // The menu is requested only in View mode and for a non-null item, with the id passed
            // as a string.
            if (item != null && Mode == DisplayMode.View)
            {
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(DeliveryNoteActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removes the contextual menu that SelectItem requested, after the base handling.
            NavigationService.RemoveContextualMenu(typeof(DeliveryNoteActionV));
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

                switch (value)
                {
                    case "Delivery Note Date":
                        // QueryText holds Date only until Refresh overwrites it with the range.
                        QueryText = "Date";
                        ShowDateRangeFilter = true;
                        break;
                    default:
                        // Any other label clears QueryText and hides the date picker.
                        QueryText = string.Empty;
                        ShowDateRangeFilter = false;
                        break;
                }
            }
        }

        private bool showDateRangeFilter;
        public DateTimeFilterVM DateTimeFilter { get; set; }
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

            if (SelectedQuery == "Delivery Note Date")
            {
                // Example: with the date option chosen, QueryText becomes BETWEEN
                // DATETIME'FromDate' AND DATETIME'ToDate', each formatted as yyyy-MM-dd HH:mm, so
                // minutes are kept and seconds dropped.
                QueryText = string.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTimeFilter.FromDate, DateTimeFilter.ToDate);
            }
            base.Refresh();
        }

        DelegateCommand<DeliveryNote> viewInvoiceCommand;
        public ICommand ViewInvoiceCommand
        {
            // CanViewInvoice disables the command when the parameter is null.
            get { return viewInvoiceCommand ?? (viewInvoiceCommand = new DelegateCommand<DeliveryNote>(ViewInvoice, CanViewInvoice)); }
        }
        void ViewInvoice(DeliveryNote item)
        {
            if (item == null)
                return;

            var uriQuery = new UriQuery();
            // Navigation uses the note's InvoiceId, not its own Id.
            uriQuery.Add("id", item.InvoiceId.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceV), uriQuery);
        }

        bool CanViewInvoice(DeliveryNote item)
        {
            return item == null ? false : true;
        }
    }
}
