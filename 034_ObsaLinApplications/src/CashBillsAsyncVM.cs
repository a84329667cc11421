/*
 * Lists cash bills through an asynchronous collection base. The user picks a query template and
 * types text that fills it. Configuration decides at construction whether sales orders are loaded
 * with each bill and whether a service search is offered. Choosing the "Date" query swaps the text
 * box for a date range, which Refresh turns into a BETWEEN clause just before the base reloads.
 * Selecting a bill in view mode shows its action menu, which is removed on navigating away, and
 * two commands open the bill's customer or sales order.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    public class CashBillsAsyncVM : GrasslandAsyncCollectionVM<CashBill>, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Holds the From and To dates that Refresh writes into the "Date" query; they are read
        /// only while that query is selected.
        /// </summary>
        public DateTimeFilterVM DateTimeFilter { get; set; }

        public bool EnableSalesOrder { get; set; }

        public bool EnableWorkInProgress { get; set; }

        public CashBillsAsyncVM(IEventAggregator eventService, IConfigurationManager configurationManager) : base(eventService)
        {
            DateTimeFilter = new DateTimeFilterVM();
            // Each pair is a query template, whose {0} slot takes the user's text, and the label
            // shown for it; SelectedQuery and Refresh match on the label, so "Date" must stay as
            // written.
            QueryActions = new List<Tuple<string, string>>()
            {
                new Tuple<string, string>("it.Document.DocumentId LIKE '%{0}%'", "Cash Bill No"),
                new Tuple<string, string>("it.CustomerName LIKE '%{0}%'", "Customer"),
                new Tuple<string, string>("it.Document.Date {0}", "Date")
            };

            EnableSalesOrder = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesOrder.Enable);
            EnableWorkInProgress = configurationManager.Set<CRMConfiguration>().Get(x => x.CashBill.WorkInProgressAutoFill);

            if (EnableWorkInProgress)
            {
                // Matches Dynamic.Expansion text holding the WorkInProgressDocument key whose
                // value contains the typed text, so "12" finds any service document id containing
                // 12.
                QueryActions.Add(new Tuple<string, string>("it.Dynamic.Expansion LIKE '%\"WorkInProgressDocument\":\"%{0}%\"%'", "Service"));
            }

            if (EnableSalesOrder)
            {
                // The related SalesOrder is requested only when sales orders are enabled;
                // otherwise includes keeps whatever the base set.
                includes = new string[] { "SalesOrder" };
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(CashBillV);
            }
        }

        protected override void SelectItem(CashBill item)
        {
            base.SelectItem(item);

            // The base selection always runs first, but the action menu is requested only for a
            // real item while the list is in View mode.
            if (item != null && base.Mode == DisplayMode.View)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());

                NavigationService.RequestContextualMenu(typeof(CashBillActionV), query);
            }
        }

        public ICommand ViewCustomerCommand
        {
            get
            {
                // Built once on first read and reused, so every binding shares one command whose
                // can-execute is CanViewCustomer.
                if (viewCustomerCommand == null)
                    viewCustomerCommand = new DelegateCommand<CashBill>(ViewCustomer, CanViewCustomer);
                return viewCustomerCommand;
            }
        }

        DelegateCommand<CashBill> viewCustomerCommand;

        private void ViewCustomer(CashBill item)
        {
            if (item == null) return;
            var query = new UriQuery();
            // CustomerId.Value is read without a check here; CanViewCustomer disables the command
            // for bills with no customer.
            query.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }

        private bool CanViewCustomer(CashBill item)
        {
            if (item == null) return false;
            return item.CustomerId.HasValue;
        }

        public ICommand ViewSalesOrderCommand
        {
            get
            {
                if (viewSalesOrderCommand == null)
                    viewSalesOrderCommand = new DelegateCommand<CashBill>(viewSalesOrder);
                return viewSalesOrderCommand;
            }
        }

        DelegateCommand<CashBill> viewSalesOrderCommand;

        private void viewSalesOrder(CashBill item)
        {
            if (item == null) return;
            // A bill without a sales order does nothing; the command has no can-execute, so it
            // stays enabled.
            if (item.SalesOrderId != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.SalesOrderId.ToString());
                NavigationService.RequestNavigateAction(typeof(SalesOrderV), query);
            }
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

                // Selecting "Date" puts the placeholder "Date" in QueryText and shows the range
                // filter; any other choice clears the text and hides the filter.
                if (value == "Date")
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

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            NavigationService.RemoveContextualMenu(typeof(CashBillActionV));
        }

        [RaiseChanged()]
        public bool ShowDateRangeFilter
        {
            get
            {
                return showDateRangeFilter;
            }
            set
            {
                // The old value is read before the field changes so the amender receives both old
                // and new values.
                bool oldValue = ShowDateRangeFilter;
                showDateRangeFilter = value;
                NotificationAmender<CashBillsAsyncVM>.OnQuickPropertyChanged(this, "ShowDateRangeFilter", oldValue, value, ShowDateRangeFilter);
            }
        }

        bool showDateRangeFilter;

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        public override void Refresh()
        {
            // QueryText must be rewritten before base.Refresh so the reload uses the range; From
            // 09:30 and To 17:45 give "BETWEEN DATETIME'<from> 09:30' AND DATETIME'<to> 17:45'",
            // with seconds dropped.
            if (SelectedQuery == "Date")
            {
                QueryText = $"BETWEEN DATETIME'{DateTimeFilter.FromDate:yyyy-MM-dd HH:mm}' AND DATETIME'{DateTimeFilter.ToDate:yyyy-MM-dd HH:mm}'";
            }

            base.Refresh();
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
