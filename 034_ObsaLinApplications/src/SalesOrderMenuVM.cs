/*
 * Sets up the sales order sidebar menu with its actions and decides when the menu is enabled.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public class SalesOrderMenuVM : MenuItemVM
    {
        public SalesOrderMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            var archiveQuery = new UriQuery();
            archiveQuery.Add("archive", "archive");
            // There are three actions: list orders, create an order, and list archived orders
            // through the archive query. Only "New Sales Order" depends on an authorization rule,
            // the CashBill Create rule.
            SetMenuAction("View Sales Orders", () => NavigationService.RequestList(typeof(SalesOrderListV)), true)
                .SetMenuAction("New Sales Order", newSalesOrder, secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CashBill.Create)))
                .SetMenuAction("Archive", () => NavigationService.RequestList(typeof(SalesOrderListV), DisplayMode.View, archiveQuery), true);
            // The menu is enabled only when the sales order feature is switched on in
            // configuration and the user passes the SalesOrder View rule.
            Enabled = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesOrder.Enable) && secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.SalesOrder.View));
        }

        private void newSalesOrder()
        {
            var query = new UriQuery();
            // The "new" query asks the edit view to start a blank sales order.
            query.Add("new", "new");
            NavigationService.RequestWork(typeof(SalesOrderEditV), query);
        }
    }
}
