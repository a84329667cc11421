/*
 * Sidebar menu entry for material return notes. Its view model adds three actions: listing notes,
 * creating one, and browsing the archive. The archive action opens the list in view mode with an
 * "archive" query.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.MRP.Common;
using Grassland.Foundation;

namespace Grassland.MRP.Applications
{
    [SideBar(Domain = typeof(MaterialReturnNote))]
    public class MRNMenuV:MenuItemV
    {
        public MRNMenuV()
            : base()
        { }
    }

    public class MRNMenuVM:MenuItemVM
    {
        public MRNMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
            : base()
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");

            UriQuery archiveM = new UriQuery();
            archiveM.Add("archive", "archive");

            // Actions are chained in display order, and the third argument gates the New action on
            // the Create permission.
            SetMenuAction("View Material Return", () =>
            {
                NavigationService.RequestNavigateData(typeof(MRNListV));
            }).SetMenuAction("New Material Return", () =>
            {
                NavigationService.RequestNavigateAction(typeof(MRNEditV), query);
            }, secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialReturnNote.Create)))
            .SetMenuAction("Archive", () =>
            {
                NavigationService.RequestNavigateData(typeof(MRNListV), DisplayMode.View, archiveM);
            });

            // The whole entry needs both conditions. For example, a user with View rights still
            // gets a disabled entry when the return note feature is switched off in the MRP
            // configuration.
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialReturnNote.View)) &&
                configurationManager.Set<MRPConfiguration>().Get(x => x.MaterialReturnNote.Enable);

        }
    }
}
