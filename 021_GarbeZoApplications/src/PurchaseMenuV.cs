/*
 * Builds the purchasing side-bar entry from configuration settings and authorization rules. Each
 * item is bound to a navigation request, and the whole entry can be switched off by setting or by
 * right.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using GarbeZo.Common;
using Microsoft.Practices.Prism;

namespace GarbeZo.Applications
{
    /// <summary>
    /// The SideBar attribute ties this view to the PurchaseOrder domain type, while its view model
    /// supplies the actual items.
    /// </summary>
    [SideBar(Domain = typeof(Grassland.Enterprise.Domain.PurchaseOrder))]
    public class PurchaseMenuV : MenuItemV
    {
    }

    /// <summary>
    /// Purchasing side bar: purchase orders, requisitions, goods received notes, purchase items
    /// and vendors. The whole entry follows the purchasing setting and the purchasing view right.
    /// </summary>
    public class PurchaseMenuVM : MenuItemVM
    {
        public PurchaseMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // The configuration set is read once here. Later changes to the goods receiving or
            // purchasing settings are not picked up by a menu that has already been built.
            var config = configurationManager.Set<ERPConfiguration>();
            var newOrder = new UriQuery();
            // The query "new=new" is passed to the edit view so that it opens for a new order
            // rather than an existing one.
            newOrder.Add("new", "new");
            // SetMenuAction returns the view model, so the items chain in display order. The
            // trailing bool on some calls is the Create right, the GoodsReceiving setting or the
            // ViewVendor right, and the calls without one take none.
            this.SetMenuAction("View Purchase Orders", () => NavigationService.RequestList(typeof(PurchaseOrderListV)))
                .SetMenuAction("New Purchase Order", () => NavigationService.RequestNavigateAction(typeof(PurchaseOrderEditV), newOrder),
                    secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Purchasing.Create)))
                .SetMenuAction("View Purchase Requisitions", () => NavigationService.RequestNavigateData(typeof(PurchaseRequisitionsV), DisplayMode.View))
                .SetMenuAction("View Goods Received Notes", () => NavigationService.RequestList(typeof(GoodsReceivedNoteListV)),
                    config.Get<bool>(x => x.GoodsReceiving.Enable))
                .SetMenuSeparator()
                .SetMenuAction("View Purchase Items", () => NavigationService.RequestNavigateData(typeof(PurchaseItemsV), DisplayMode.View))
                .SetMenuAction("View Vendors", () => NavigationService.RequestList(typeof(VendorsV)),
                    secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Purchasing.ViewVendor)));
            // Both conditions must hold. For example, a user with the view right still gets a
            // disabled entry when purchasing is turned off in the configuration.
            Enabled = config.Get<bool>(x => x.Purchasing.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Purchasing.View));
        }
    }
}
