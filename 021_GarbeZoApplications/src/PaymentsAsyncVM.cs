/*
 * Lists payments, loading their purchase-order lines, and filters them by payment serial number or
 * by a date range. Setting SelectedQuery fills in QueryText and shows or hides the date-range
 * panel. Refresh then replaces QueryText with a BETWEEN expression built from DateTimeFilter
 * before the base reload runs. Selecting a row opens a contextual action menu for that payment,
 * which is removed again on navigating away, and a command opens the linked purchase order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Infrastructure;
using Grassland.Utilities;
using Microsoft.Practices.Prism.Events;
using Grassland.Applications;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Grassland.Enterprise.Domain.DTO;

namespace GarbeZo.Applications
{
    [QuickPropertyChanged]
    public class PaymentsAsyncVM : GrasslandAsyncCollectionVM<PaymentViewItem>
    {
        public DateTimeFilterVM DateTimeFilter { get; set; }

        private DelegateCommand<PaymentViewItem> viewPurchaseOrderCommand;
        
        public PaymentsAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Navigation path requested with the payments, covering each payment line and its
            // purchase order.
            includes = new string[] { "PaymentLines.PurchaseOrder" };
            DateTimeFilter = new DateTimeFilterVM();
            // Each pair is a clause template with a {0} slot and its label; the labels must match
            // the strings compared in SelectedQuery and Refresh exactly, or the date handling
            // never triggers.
            QueryActions = new List<Tuple<string, string>>
                               {
                                   new Tuple<string, string>("it.Document.Serial = CAST('{0}' AS System.Int32)", "Payment No"),
                                   new Tuple<string, string>("it.Document.Date {0}", "Payment Date"),
                               };

        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(PaymentV);
            }
        }

        [RaiseChanged]
        public bool ShowDateRangeFilter { get; set; }

        public override string SelectedQuery
        {
            get
            {
                return base.SelectedQuery;
            }
            set
            {
                base.SelectedQuery = value;
                // Picking the date label puts a placeholder in QueryText and shows the date range;
                // any other label clears QueryText so text from the previous query is not carried
                // over.
                if(value == "Payment Date")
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

        public override void Refresh()
        {
            // For the date query, typed text is replaced by a range at minute precision, formatted
            // as BETWEEN DATETIME'yyyy-MM-dd HH:mm' AND DATETIME'yyyy-MM-dd HH:mm', which fits the
            // {0} of 'it.Document.Date {0}'; seconds on FromDate and ToDate are dropped.
            if (SelectedQuery == "Payment Date")
                QueryText = string.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTimeFilter.FromDate, DateTimeFilter.ToDate);
            base.Refresh();
        }

        public ICommand ViewPurchaseOrderCommand
        {
            get
            {
                return viewPurchaseOrderCommand ?? (viewPurchaseOrderCommand = new DelegateCommand<PaymentViewItem>(ViewPurchaseOrder, CanViewPurchaseOrder));
            }
        }

        private void ViewPurchaseOrder(PaymentViewItem item)
        {
            var query = new UriQuery();
            // Value is read unchecked; the command's CanViewPurchaseOrder requires HasValue, and a
            // null id reaching here would throw InvalidOperationException.
            query.Add("id", item.PurchaseOrderId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(PurchaseOrderV), query);
        }

        private bool CanViewPurchaseOrder(PaymentViewItem item)
        {
            return item != null && item.PurchaseOrderId.HasValue;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        protected override void SelectItem(PaymentViewItem item)
        {
            // A null selection opens nothing; otherwise the payment id goes to PaymentActionV as
            // the id query parameter.
            if (item != null)
            {
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(PaymentActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Drops the menu added in SelectItem so it does not stay open after leaving this view.
            NavigationService.RemoveContextualMenu(typeof(PaymentActionV));
        }
    }
}
