/*
 * Lists sales orders through the asynchronous collection base class, starting from a query built
 * by DocumentStatusQuery.GenerateNot with the Open status. The user picks a search field from
 * QueryActions. Choosing "Date" shows a date-range picker, and Refresh turns its two dates into a
 * BETWEEN clause before the base class searches. Selecting an order posts a contextual action menu
 * keyed by the order id, which is removed on navigating away.
 */
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Grassland.Infrastructure;
using ObsaLin.Common;

namespace ObsaLin.Applications
{
    public class SalesOrdersAsyncVM : GrasslandAsyncCollectionVM<SalesOrder>
    {
        bool showDateRangeFilter = false;
        DelegateCommand<SalesOrder> viewCustomerCommand;

        public SalesOrdersAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            this.DateTimeFilter = new DateTimeFilterVM();

            this.query = DocumentStatusQuery.GenerateNot(SalesOrderStatus.Open);

            // Each tuple pairs a query template, whose {0} receives the search text, with its
            // label; the Date template takes a whole comparison, which Refresh supplies.
            QueryActions = new List<Tuple<string, string>>()
            {
                new Tuple<string, string>("it.Document.Serial = CAST('{0}' AS System.Int32)","Sales Order No"),
                new Tuple<string, string>("it.CustomerName LIKE '%{0}%'","Customer"),
                new Tuple<string, string>("it.Document.Date {0}","Date")
            };
        }

        public override Type ItemEditView
        {
            get
            {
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
                return typeof(SalesOrderV);
            }
        }

        protected override void SelectItem(SalesOrder item)
        {
            base.SelectItem(item);

            if (item != null)
            {
                // The order id is passed in the query string to the action menu view.
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(SalesOrderActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // Removes the menu posted in SelectItem so it does not stay after leaving this view.
            NavigationService.RemoveContextualMenu(typeof(SalesOrderActionV));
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
                if (value == "Date")
                {
                    // Placeholder text; Refresh replaces it with the real date clause.
                    this.QueryText = "Date";
                    this.ShowDateRangeFilter = true;
                }
                else
                {
                    // Clears any text left over from the Date field.
                    this.QueryText = string.Empty;
                    this.ShowDateRangeFilter = false;
                }
            }
        }

        public DateTimeFilterVM DateTimeFilter
        {
            get;
            set;
        }

        public bool ShowDateRangeFilter
        {
            get { return showDateRangeFilter; }
            set { showDateRangeFilter = value; RaisePropertyChanged(() => ShowDateRangeFilter); }
        }

        public override void Refresh()
        {
            // The clause is rebuilt on every refresh, so the current picker values apply; seconds
            // and smaller parts of each date are dropped by the format.
            if (this.SelectedQuery == "Date")
                this.QueryText = String.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", this.DateTimeFilter.FromDate, this.DateTimeFilter.ToDate);
            base.Refresh();
        }

        #region Commands

        public ICommand ViewCustomerCommand
        {
            get
            {
                // Created on first access; the same instance is returned afterwards.
                if (viewCustomerCommand == null)
                {
                    viewCustomerCommand = new DelegateCommand<SalesOrder>(ViewCustomer, CanViewCustomer);
                }
                return viewCustomerCommand;
            }
        }

        void ViewCustomer(SalesOrder item)
        {
            if (item == null)
                return;

            UriQuery query = new UriQuery();
            // Value is read without a check; CanViewCustomer disables the command when CustomerId
            // is empty.
            query.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }

        bool CanViewCustomer(SalesOrder item)
        {
            // Returns false for a null item or an order with no customer id.
            if (item != null)
                return item.CustomerId.HasValue;

            return false;
        }

        #endregion
    }
}
