/*
 * Builds the work order side-bar menu by chaining four SetMenuAction calls, each of which
 * navigates to a view. The New Work Order action also takes the Create authorization result. The
 * menu is enabled only when the user may view work orders and configuration enables the module.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace Grassland.MRP.Applications
{
    public class WorkOrderMenuVM : MenuItemVM
    {
        public WorkOrderMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            var query = new UriQuery();
            query.Add("new", "new");
            // The "archive" key is what WorkOrderListVM.OnNavigatedTo checks, so the Archive
            // action opens the same list view filtered to Canceled or Closed orders.
            var archiveW = new UriQuery();
            archiveW.Add("archive", "archive");
            SetMenuAction("View work order requests", () =>
            {
                NavigationService.RequestWork(typeof(WorkOrderRequestEditV), null);
            }).SetMenuAction("View Work Orders", () =>
            {
                NavigationService.RequestNavigateData(typeof(WorkOrderListV));
            }).SetMenuAction("New Work Order", () =>
            {
                NavigationService.RequestNavigateAction(typeof(WorkOrderEditV), query);
            }, secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkOrder.Create))).SetMenuAction("Archive", () =>
            {
                NavigationService.RequestNavigateData(typeof(WorkOrderListV), Grassland.Infrastructure.DisplayMode.View, archiveW);
            });
            // Both conditions are evaluated once, when the menu view model is constructed.
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkOrder.View))
                && configurationManager.Set<MRPConfiguration>().Get<bool>(x => x.WorkOrder.Enable);
        }
    }
}
