/*
 * Builds the receipt menu entry: one action lists receipts in view mode, and the other opens the
 * payment edit view to create a receipt.
 */
namespace ObsaLin.Applications
{
    using Grassland.Applications;
    using ObsaLin.Common;
    using Grassland.Foundation;
    using Microsoft.Practices.Prism;
    using GarbeZo.Common;
    using Grassland.Infrastructure;
    using Grassland.MRP.Common;

    public class ReceiptMenuVM : MenuItemVM
    {
        public ReceiptMenuVM(IGrasslandSecurityGuard secGuard,IConfigurationManager configurationManager)
        {
            SetMenuAction("View Receipts", () =>
            {
                NavigationService.RequestList(typeof(ReceiptListV), DisplayMode.View);
            },true);

            SetMenuAction("New Receipt", newReceipt, 
                secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(r => r.Receipt.Create)));

            // Both conditions must hold, or the whole menu is disabled: receipts must be switched
            // on in the CRM configuration, and the user must pass the receipt view rule.
            Enabled = configurationManager.Set<CRMConfiguration>().Get(x => x.Receipt.Enable)
                && secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(r => r.Receipt.View));
        }

        private void newReceipt()
        {
            var queryParameters = new UriQuery();
            // Passes the "new" flag as a query parameter so the edit view opens for a new receipt.
            queryParameters.Add("new", "new");
            NavigationService.RequestNavigateAction(typeof(PaymentEditV), queryParameters);
        }
    }
}
