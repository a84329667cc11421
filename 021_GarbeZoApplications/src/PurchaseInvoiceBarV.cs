/*
 * Builds the side-bar menu for purchase invoices, with view, new and archive entries whose
 * availability depends on the current user's purchase invoice rights.
 */
using System.Collections.Generic;
using System.Data;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using GarbeZo.Common;

namespace GarbeZo.Applications
{
    [SideBar(Domain = typeof(PurchaseInvoice))]
    public class PurchaseInvoiceBarV : MenuItemV
    {
        public PurchaseInvoiceBarV()
        {
        }
    }

    public class PurchaseInvoiceBarVM : MenuItemVM
    {
        public PurchaseInvoiceBarVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // The third argument to the New entry is the negation of the Create check. It is true
            // only when the user lacks the right to create purchase invoices, while the other
            // entries are built without a flag.
            Items = new List<StandardMenu>(new[]{
                new StandardMenu("ViewPurchaseInvoices", "View Purchase Invoices"),
                new StandardMenu("NewPurchaseInvoice", "New Purchase Invoice", !secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x=>x.PurchaseInvoice.Create))),
                new StandardMenu("Archive", "Archive"),
                new StandardMenu("", ""),
            });

            // The whole side menu depends on view permission, read once when the menu is built.
            Enabled = secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.PurchaseInvoice.View));
        }
    }
}
