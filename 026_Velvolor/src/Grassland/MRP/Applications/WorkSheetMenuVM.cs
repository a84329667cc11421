/*
 * Builds the work sheet side-bar menu from three entries: the work sheet list, a new sheet form
 * and the archived list. Each entry calls the navigation service with a target view and an
 * optional query. The New entry also depends on the Create right, and the menu as a whole is
 * enabled from a rights check and a configuration switch.
 */
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Applications;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Grassland.Applications;

using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;

namespace Grassland.MRP.Applications
{
    public class WorkSheetMenuVM : Grassland.Applications.MenuItemVM
    {

        public WorkSheetMenuVM(IConfigurationManager configurationManager,IGrasslandSecurityGuard secGuard)
        {

            // These queries are built once and captured by the lambdas below, so every click
            // reuses the same instance.
            var query = new UriQuery();
            query.Add("new", "new");

            UriQuery archiveW = new UriQuery();
            archiveW.Add("archive", "archive");

            // SetMenuAction returns the menu, which allows the chained calls.
            this.SetMenuAction("View Work Sheet", () =>
            {
                NavigationService.RequestNavigateData(typeof(WorkSheetListV), DisplayMode.Window, null);
            })
            .SetMenuAction("New Work Sheet",()=> {
                // The third argument is evaluated now, so the Create right is read when the menu
                // is constructed, not on each click.
                NavigationService.RequestNavigateAction(typeof(WorkSheetEditV), query);
            },secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkSheet.Create)))

             .SetMenuAction("Archive", () =>
             {
                 // Opens the same list view as the View entry, with the archive query instead of
                 // null.
                 NavigationService.RequestNavigateData(typeof(WorkSheetListV), DisplayMode.Window, archiveW);
             });
            // The whole menu needs both the WorkSheet.View right and the WorkSheet.Enable
            // setting. Both are read once, when the menu is constructed.
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkSheet.View)) && configurationManager.Set<MRPConfiguration>().Get<bool>(x => x.WorkSheet.Enable);
        }
    }
}
