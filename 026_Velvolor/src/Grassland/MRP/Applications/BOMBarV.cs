/*
 * Builds the side-bar menu entry for bills of material: a view class with no logic of its own and
 * a view model whose constructor registers three menu actions and decides whether the whole entry
 * is enabled. Each action only asks the navigation service to open a view: View BOMs opens the
 * active list, New BOM opens the edit view, and Archive opens the asynchronous list.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// BOMBar主界面
    /// </summary>
    [SideBar(Domain = typeof(BillOfMaterial))]
    public class BOMBarV : MenuItemV
    {
        public BOMBarV()
            : base()
        { }
    }

    public class BOMBarVM : MenuItemVM
    {
        public BOMBarVM(
            IConfigurationManager configurationManager,
            IGrasslandSecurityGuard secGuard
            )
            : base()
        {
            //  权限条形菜单
            this.SetMenuAction("View BOMs",
            () =>
            {
                NavigationService.RequestNavigateData(typeof(BOMsV));
            }, true)
                .SetMenuAction("New BOM",
            () =>
            {
                // Unlike opening an existing bill, no id is passed here; the query carries only
                // new=new.
                UriQuery query = new UriQuery();
                query.Add("new", "new");
                NavigationService.RequestNavigateAction(typeof(BOMEditV), query);
            }, secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.BillOfMaterial.Create)))
                .SetMenuAction("Archive",
                () =>
                {
                    NavigationService.RequestNavigateData(typeof(BOMsAsyncV));
                }, true)
            .SetMenuSeparator();
            // The whole side-bar entry is enabled only when the user has the View right, whatever
            // the individual actions allow.
            this.Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.BillOfMaterial.View));
        }
    }
}
