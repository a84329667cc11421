/*
 * Builds the work order side bar menu with three entries: the open order list, a new-order editor
 * and the archive. The whole menu is enabled only when the security guard grants the WorkOrder
 * View rule. The New entry is also gated by the Create rule.
 */
namespace Grassland.MRP.Applications
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism;
    using Grassland.Infrastructure;
    using Microsoft.Practices.Prism.Regions;
    using Grassland.Applications;
    using Grassland.Foundation;
    using Grassland.MRP.Common;

    public class WorkOrderBarVM : MenuItemVM
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkOrderBarVM"/> class.
        /// </summary>
        public WorkOrderBarVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // This query is captured by the New Work Order action, so every navigation to
            // WorkOrderEditV carries the pair new=new.
            UriQuery query = new UriQuery();
            query.Add("new", "new");

            // Each SetMenuAction returns an object that takes the next call, so the entries are
            // added in this order. The last argument is true for View and Archive. For New it is
            // an authorization result checked once, during construction.
            SetMenuAction("View Work Orders", () => NavigationService.RequestNavigateData(typeof(WorkOrdersV), DisplayMode.Edit), true)
           .SetMenuAction(
                "New Work Order",
                () => NavigationService.RequestNavigateAction(typeof(WorkOrderEditV), query),
                secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkOrder.Create))).SetMenuAction("Archive", () =>
                    NavigationService.RequestNavigateData(typeof(WorkOrderAsyncV), DisplayMode.Edit), true);


            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkOrder.View));

        }

    }
}
