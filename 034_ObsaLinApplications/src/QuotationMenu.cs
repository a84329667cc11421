/*
 * Declares the quotation and settings side bar entries and a list view type, and builds the
 * quotation menu's actions. Each action navigates to a quotation view: the list in view mode, the
 * new view with a "new" parameter, or the list again with an "archive" parameter.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using ObsaLin.Common;

namespace ObsaLin.Applications
{
    [SideBar(Domain = typeof(Quotation))]
    public class QuotationMenuV : MenuItemV
    {
    }

    /// <summary>
    /// The quotation side menu: the open quotations, a new one and the archive; the whole menu
    /// needs quotations switched on and the view right.
    /// </summary>
    public class QuotationMenuVM : MenuItemVM
    {
        public QuotationMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            SetMenuAction("View Quotations", () => this.NavigationService.RequestNavigateData(typeof(QuotationListV), DisplayMode.View))
                .SetMenuAction("New Quotation", () => this.NavigationService.RequestNavigateAction(typeof(QuotationNewV), new UriQuery { { "new", "new" } }),
                    secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Quotation.Create)))
                .SetMenuAction("Archive", () => this.NavigationService.RequestNavigateData(typeof(QuotationListV), DisplayMode.View, new UriQuery { { "archive", "archive" } }));
            // Both checks run once, when the menu is built, so a later change to the setting or to
            // the rights shows only in a menu built afterwards.
            Enabled = configurationManager.Set<CRMConfiguration>().Get(x => x.Quotation.Enable) && secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Quotation.View));
        }
    }

    [SideBar(Header = "Settings", Icon = "Cog", Color = "#444")]
    public class SettingsMenuV : MenuItemV
    {
    }

    public class CashBillListV : ListV
    {
    }
}
