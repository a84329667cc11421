/*
 * Lists cash bills through the synchronous collection base. When navigation passes a "today" or
 * "yesterday" parameter, the list is limited to bills created on that day. Configuration decides
 * whether each bill's SalesOrder is loaded. Selecting a bill shows its action menu, which is
 * removed on leaving the view. A command opens the selected bill's sales order when it has one.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using System;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class CashBillsVM : GrasslandCollectionVM<CashBill>
    {
        public bool EnableSalesOrder { get; set; }

        public bool EnableWorkInProgress { get; set; }

        public CashBillsVM(IEventAggregator eventService, IConfigurationManager configurationManager) : base(eventService)
        {
            EnableSalesOrder = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesOrder.Enable);
            EnableWorkInProgress = configurationManager.Set<CRMConfiguration>().Get(x => x.CashBill.WorkInProgressAutoFill);
            if (EnableSalesOrder)
                includes = new string[] { "SalesOrder" };
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                // "today" is checked first, so it wins if both are present; with neither, query
                // keeps its existing value. Each range runs midnight to midnight on
                // Audit.CreatedDate, so today gives BETWEEN today 00:00 AND tomorrow 00:00.
                if (navigationContext.Parameters["today"] != null)
                {
                    query = string.Format("it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'",
                        DateTime.Today,
                        DateTime.Today.AddDays(1));
                }
                else if (navigationContext.Parameters["yesterday"] != null)
                {
                    query = string.Format("it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'",
                        DateTime.Today.AddDays(-1),
                        DateTime.Today);
                }
            }

            // The range is assigned before the base call, so the base runs with it already in
            // place.
            base.OnNavigatedTo(navigationContext);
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
            // Any non-null selection requests the action menu for that bill's id; a null selection
            // does nothing.
            if (item != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());

                NavigationService.RequestContextualMenu(typeof(CashBillActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            NavigationService.RemoveContextualMenu(typeof(CashBillActionV));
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
            // Bills without a sales order are ignored, yet the command has no can-execute and
            // stays enabled.
            if (item.SalesOrderId != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.SalesOrderId.ToString());
                NavigationService.RequestNavigateAction(typeof(SalesOrderV), query);
            }
        }
    }
}
