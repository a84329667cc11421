using Velvolor.Common;
using Velvolor.Foundation;
using Velvolor.Domain;
using Velvolor.Enterprise.Domain;
using Velvolor.Enterprise.Common;
using Velvolor.Enterprise.Applications;
using Velvolor.Enterprise.Utilities;
using Velvolor.Infrastructure;
using Velvolor.MRP.Common;
using Velvolor.Applications;

using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;

namespace Velvolor.MRP.Applications
{
    public class WorkSheetMenuVM : Velvolor.Applications.MenuItemVM
    {

        public WorkSheetMenuVM(IConfigurationManager configurationManager,IVelvolorSecurityGuard secGuard)
        {

            // Both queries are built once and reused on every click of their entries.
            var query = new UriQuery();
            query.Add("new", "new");

            UriQuery archiveW = new UriQuery();
            archiveW.Add("archive", "archive");

            this.SetMenuAction("View Work Sheet", () =>
            {
                NavigationService.RequestNavigateData(typeof(WorkSheetListV), DisplayMode.Window, null);
            })
            .SetMenuAction("New Work Sheet",()=> {
                // The third argument gates only this entry, on the WorkSheet.Create right. The
                // other two entries take no such flag.
                NavigationService.RequestNavigateAction(typeof(WorkSheetEditV), query);
            },secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkSheet.Create)))

             .SetMenuAction("Archive", () =>
             {
                 // Opens the same list view as "View Work Sheet", but passes the "archive" query
                 // instead of null.
                 NavigationService.RequestNavigateData(typeof(WorkSheetListV), DisplayMode.Window, archiveW);
             });
            // The whole menu needs both the WorkSheet.View right and the MaterialReturnNote.Enable
            // setting. Both are read once, when the menu is constructed.
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkSheet.View)) && configurationManager.Set<MRPConfiguration>().Get<bool>(x => x.MaterialReturnNote.Enable);
        }
    }
}
