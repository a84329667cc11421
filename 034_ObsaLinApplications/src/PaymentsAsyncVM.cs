/*
 * Lists receipts in a searchable collection and sends its edit, new and detail views to the
 * payment views. Each search option pairs a query template containing {0} with the label the user
 * picks. Picking "Receipt Date" turns on a date range filter. On Refresh that filter's dates are
 * then written into a BETWEEN clause, which becomes the query text. Selecting a receipt in view
 * mode asks for a contextual action menu for it, and leaving the view removes that menu again.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class PaymentsAsyncVM : GrasslandAsyncCollectionVM<Receipt>
    {
        #region - Constructors -
        public PaymentsAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            DateTimeFilter = new DateTimeFilterVM();

            // The labels here are the same strings SelectedQuery and Refresh compare against, so
            // renaming one means changing all of them.
            QueryActions = new List<Tuple<string, string>> { new Tuple<string, string>("it.Document.Serial = CAST('{0}' AS System.Int32)", "Receipt No"), 
                new Tuple<string, string>("it.CustomerName LIKE '%{0}%'", "Customer"), 
                new Tuple<string, string>("it.Document.Date {0}", "Receipt Date") };

        }
        #endregion

        #region - Properties -
        public override Type ItemEditView
        {
            get
            {
                return typeof(PaymentEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(PaymentEditV);
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(PaymentV);
            }
        }
        #endregion

        protected override void SelectItem(Receipt item)
        {
            base.SelectItem(item);

            //Show the receipt quick action bar.
            if (item != null && Mode==DisplayMode.View)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(ReceiptActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(ReceiptActionV));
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

                // "Date" is put in as placeholder text, which Refresh replaces with the real date
                // clause.
                if (value == "Receipt Date")
                {
                    QueryText = "Date";
                    ShowDateRangeFilter = true;
                }
                else
                {
                    QueryText =string.Empty;
                    ShowDateRangeFilter = false;
                }            
            }
        }

        bool showDateRangeFilter;
        public bool ShowDateRangeFilter
        {
            get { return showDateRangeFilter; }
            set
            {
                showDateRangeFilter = value;

                RaisePropertyChanged(() => ShowDateRangeFilter);
            }
        }

        public DateTimeFilterVM DateTimeFilter { get; set; }

        private DelegateCommand<Receipt> viewCustomerCommand;
        public ICommand ViewCustomerCommand
        {
            get { return viewCustomerCommand ?? (viewCustomerCommand = new DelegateCommand<Receipt>(ViewCustomer, CanViewCustomer)); }
        }

        private void ViewCustomer(Receipt item)
        {
            if (item == null)
                return;

            UriQuery query = new UriQuery();
            // Reading Value is possible because CanViewCustomer leaves the command off whenever
            // CustomerId has no value.
            query.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }

        private bool CanViewCustomer(Receipt item)
        {
            if (item != null)
                return item.CustomerId.HasValue;
            else
                return false;
        }

        public override void Refresh()
        {
            if (SelectedQuery == "Receipt Date")
            {
                // Dates are written to the minute, so a FromDate at 09:30:45 becomes 09:30 and its
                // seconds are dropped, and this is done before base.Refresh runs the query.
                QueryText = string.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTimeFilter.FromDate, DateTimeFilter.ToDate);
            }

            base.Refresh();
        }
    }
}
