/*
 * Adds a purchase invoice sidebar menu, enabled by the ERP configuration flag, with actions for
 * the active list, the archived list and the payments list. The archive action passes an "archive"
 * parameter, which the list view model checks only for presence.
 */
using Grassland.Declarative;
using Grassland.Applications;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;

namespace GarbeZo.Applications
{
    [SideBar(Domain = typeof(Grassland.Enterprise.Domain.PurchaseInvoice))]
    public class PurchaseInvoiceMenuV : MenuItemV
    {

    }

    public class PurchaseInvoiceMenuVM : MenuItemVM
    {
        public PurchaseInvoiceMenuVM(IConfigurationManager configurationManager)
        {
            // When the configuration flag is false, the whole menu item is disabled.
            Enabled = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.PurchaseInvoice.Enable);
            var query = new UriQuery();
            query.Add("archive", "archive");
            this.SetMenuAction("View Purchase Invoices", () =>
            {
                NavigationService.RequestList(typeof(PurchaseInvoiceListV));
            })
              .SetMenuAction("Purchase Invoices Archive", () =>
              {
                  // The same query instance is reused on every click.
                  NavigationService.RequestList(typeof(PurchaseInvoiceListV), DisplayMode.View, query);
              })
            .SetMenuSeparator()
            .SetMenuAction("View Payments", () =>
            {
                NavigationService.RequestNavigateData(typeof(PaymentListV));
            });
        }
    }
}
