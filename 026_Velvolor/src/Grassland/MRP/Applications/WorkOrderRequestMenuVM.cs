/*
 * Builds the work order request menu with three actions. They open the request list, the edit view
 * with a "new" parameter, and the list in view mode with the Archive parameter that
 * WorkOrderRequestListVM reads. The menu is enabled only if the user passes the View rule and the
 * MRP configuration enables work order requests.
 */
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Applications;
using Microsoft.Practices.Prism;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Grassland.Enterprise.Common;
using Grassland.Infrastructure;

namespace Grassland.MRP.Applications
{
    public class WorkOrderRequestMenuVM : MenuItemVM
    {
        public WorkOrderRequestMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");

            UriQuery archiveQuery = new UriQuery();
            // The value must be non-empty, because the list view model checks Archive with
            // IsNullOrEmpty.
            archiveQuery.Add("Archive", "Archive");

            this.SetMenuAction("View Work Order Requests", () =>
            {
                NavigationService.RequestNavigateData(typeof(WorkOrderRequestListV));
            })
                .SetMenuAction("New Work Order Request", () => { NavigationService.RequestNavigateAction(typeof(WorkOrderRequestEditV), query); })
                .SetMenuAction("Archive Work Order Request", () => { NavigationService.RequestNavigateData(typeof(WorkOrderRequestListV), Grassland.Infrastructure.DisplayMode.View, archiveQuery); })
                ;
            // Both conditions are read once, in the constructor, so later changes to permissions
            // or configuration don't update Enabled.
            base.Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkOrderRequest.View))
                && configurationManager.Set<MRPConfiguration>().Get<bool>(x => x.WorkOrderRequest.Enable);
        }
    }
}
