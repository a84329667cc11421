/*
 * Menu entry for receipts, built from the given security guard and configuration. "View Receipts"
 * is always enabled and opens the receipt list. "New Receipt" is enabled only when the
 * Receipt.Create rule is authorized. The whole menu shows only when the Receipt.Enable setting is
 * on and the Receipt.View rule is authorized. Navigating to the menu also opens the receipt list
 * straight away.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;

namespace ObsaLin.Applications
{
    public class PaymentMenuVM : MenuItemVM
    {
        public PaymentMenuVM(IGrasslandSecurityGuard secGuard, IConfigurationManager configurationManager)
        {
            // SetMenuAction returns the menu item, which lets the second action be chained. The
            // third argument decides whether that action can be used.
            SetMenuAction("View Receipts", () =>
            {
                NavigationService.RequestNavigateData(typeof(ReceiptsAsyncV), DisplayMode.View, null);
            }, true)
            .SetMenuAction("New Receipt", NewReceipt
                , secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Receipt.Create)));

            //This is to determine whether to display the payments menu.
            Enabled = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Receipt.Enable)
                     && secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Receipt.View));
        }

        /// <summary>
        /// The "new" query entry is what separates this request from editing an existing receipt,
        /// since PaymentEditV also serves as the edit view.
        /// </summary>
        private void NewReceipt()
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            NavigationService.RequestNavigateAction(typeof(PaymentEditV),query);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Going to this menu also opens the receipt list in View mode, the same as choosing
            // "View Receipts".
            NavigationService.RequestNavigateData(typeof(ReceiptsAsyncV), DisplayMode.View, null);
        }
    }
}
