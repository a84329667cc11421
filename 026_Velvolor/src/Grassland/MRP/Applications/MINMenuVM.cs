/*
 * Builds the material issue menu entry with three actions: open the list, open the edit view with
 * a "new" query, and open the list with an "archive" query. Only the create action depends on the
 * Create rule. The whole entry is enabled only when the View rule passes and the MRP configuration
 * turns material issue notes on.
 */
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;


namespace Grassland.MRP.Applications
{
    public class MINMenuVM : MenuItemVM
    {
        public MINMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");


            UriQuery archiveM = new UriQuery();
            archiveM.Add("archive", "archive");

            SetMenuAction("View Material Issue", () => NavigationService.RequestNavigateData(typeof(MINListV)), true, null)
                .SetMenuAction("New Material Issue", () => NavigationService.RequestNavigateAction(typeof(MINEditV), query), secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialIssueNote.Create)), null)
                .SetMenuAction("Archive", () => NavigationService.RequestNavigateData(typeof(MINListV), null,archiveM), true, null);
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialIssueNote.View)) && configurationManager.Set<MRPConfiguration>().Get(x => x.MaterialIssueNote.Enable);
         }


        private void ShowList()
        {
            NavigationService.RequestNavigateData(typeof(MINListV));
        }
    }
}
