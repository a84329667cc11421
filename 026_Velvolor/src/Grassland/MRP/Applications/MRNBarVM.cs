using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Menu entry for material return notes: View, New and Archive actions, with the whole entry
    /// enabled only for users holding the View rule.
    /// </summary>
    public class MRNBarVM : MenuItemVM
    {
        public MRNBarVM(IConfigurationManager configurationManager,
            IGrasslandSecurityGuard secGuard)
        {
            // The "new" key tells the edit view to open a blank note rather than load an existing
            // one by id; the "archive" key switches the list to the archived notes.
            var query = new UriQuery();
            query.Add("new", "new");
            var archive = new UriQuery();
            archive.Add("archive", "archive");

            // New is gated separately by the Create rule, so a user can view notes yet be unable
            // to create one.
            SetMenuAction("View Material Return", () => NavigationService.RequestNavigateData(typeof(MRNsV), DisplayMode.View)).
                SetMenuAction("New Material Return", () => NavigationService.RequestNavigateAction(typeof(MRNEditV), query),
                    secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialReturnNote.Create))).
                SetMenuAction("Archive", () => NavigationService.RequestNavigateData(typeof(MRNListV), DisplayMode.View, archive));
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialReturnNote.View));
        }
    }
}
