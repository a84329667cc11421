using Velvolor.Applications;
using Velvolor.Enterprise.Domain;
using Velvolor.Foundation;
using Velvolor.Infrastructure;
using Velvolor.MRP.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;

namespace Velvolor.MRP.Applications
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
            IVelvolorSecurityGuard secGuard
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
            this.Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.BillOfMaterial.View));
        }
    }
}
