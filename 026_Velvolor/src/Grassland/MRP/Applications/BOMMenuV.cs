/*
 * Sidebar entry for bills of materials. It offers a list, a new-bill action, an archive list and a
 * separator. The whole entry is enabled only when the user may view bills and the MRP
 * configuration enables them.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Grassland.MRP.Common;
using Grassland.Enterprise.Domain;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [SideBar(Domain = typeof(BillOfMaterial))]
    public class BOMMenuV : MenuItemV
    {
        public BOMMenuV()
        {

        }
    }

    public class BOMMenuVM : MenuItemVM
    {
        public BOMMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            var archiveB = new UriQuery();
            // BOMListVM checks only that an "archive" parameter exists, which switches the list to
            // Discontinued and Cancelled bills.
            archiveB.Add("archive", "archive");

            var query = new UriQuery();
            query.Add("new", "new");

            // The third argument on "New BOM" ties that item to the Create permission.
            SetMenuAction("View BOMs", () => { NavigationService.RequestNavigateData(typeof(BOMListV)); })
                    .SetMenuAction("New BOM", () => { NavigationService.RequestNavigateAction(typeof(BOMEditV), query); } ,
                        secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x=>x.BillOfMaterial.Create)))
                .SetMenuAction("Archive", () => { NavigationService.RequestNavigateData(typeof(BOMListV), query: archiveB); })
                .SetMenuSeparator();

            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.BillOfMaterial.View)) && configurationManager.Set<MRPConfiguration>().Get<bool>(x => x.BillOfMaterial.Enable);
        }
    }
}
