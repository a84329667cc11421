/*
 * Lists sales orders in Open status and filters them in memory. Each filter pairs a predicate over
 * an order and the typed text with a label. ViewCustomerCommand navigates to the customer, and
 * only when one is set. In View mode, selecting an order shows its action menu, which is removed
 * when navigating away.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class SalesOrdersVM : GrasslandCollectionVM<SalesOrder>
    {
        DelegateCommand<SalesOrder> viewCustomerCommand;

        public SalesOrdersVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Each tuple pairs a predicate taking an order and the typed text with the label shown
            // for it.
            this.FilterActions = new List<Tuple<Func<SalesOrder, String, bool>, String>>()
            {
                new Tuple<Func<SalesOrder,string,bool>,string>((x,y)=>
                {
                    // Empty text matches every order.
                    if (String.IsNullOrEmpty(y))
                        return true;

                    int serial = 0;
                    // Failed parsing leaves serial at 0. Text like "abc" therefore matches only
                    // orders whose serial is 0.
                    Int32.TryParse(y, out serial);

                    return (x.Document.Serial == serial);
                }, "Sales Order No"),
                new Tuple<Func<SalesOrder,string,bool>,string>((x,y)=>
                {
                    return FilterHelper.TextFilter(x.CustomerName, y,true);
                }, "Customer"),
 
            };

            // Only Open orders are loaded. Closed ones are listed by SalesOrdersAsyncVM.
            this.query = DocumentStatusQuery.Generate(SalesOrderStatus.Open);
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(SalesOrderV);
            }
        }

        #region Commands

        public ICommand ViewCustomerCommand
        {
            get
            {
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
            // Relies on CanViewCustomer having ensured CustomerId has a value.
            query.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }

        bool CanViewCustomer(SalesOrder item)
        {
            if (item != null)
                return item.CustomerId.HasValue;

            return false;
        }

        #endregion

        protected override void SelectItem(SalesOrder item)
        {
            base.SelectItem(item);

            // The menu appears only in View mode, not while editing.
            if (item != null && Mode == DisplayMode.View)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(SalesOrderActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            NavigationService.RemoveContextualMenu(typeof(SalesOrderActionV));
        }
    }
}
