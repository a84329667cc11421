/*
 * Builds the material menu: navigation entries for materials and raw materials, then four
 * inventory report entries routed to genericReport. Each entry's availability is a bool computed
 * once in the constructor from the security guard and configuration, so an existing instance does
 * not see later permission or setting changes. The menu is enabled only when the user may view
 * materials and the material feature is switched on.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.MRP.Common;
using GarbeZo.Common;
using Grassland.Enterprise.Common;
using Grassland.MRP.Common.DocumentGeneration;

namespace Grassland.MRP.Applications
{
    public partial class MaterialMenuVM : MenuItemVM
    {
        public MaterialMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard) : base()
        {
            // A single query instance carrying new=new is captured by both "New" actions and sent
            // with each edit-view navigation.
            var query = new Microsoft.Practices.Prism.UriQuery();
            query.Add("new", "new");

            this.SetMenuAction("View Materials", () =>
                {
                    NavigationService.RequestNavigateData(typeof(MaterialListV), Infrastructure.DisplayMode.View, null);
                }, true)
                 .SetMenuAction("New Material", () =>
                 {
                     NavigationService.RequestNavigateAction(typeof(MaterialEditV), query);
                 }, secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.Material.Create)))
                .SetMenuSeparator()
                .SetMenuAction("View Raw Materials", () =>
                    {
                        NavigationService.RequestNavigateData(typeof(RawMaterialListV), Infrastructure.DisplayMode.View, null);
                    }, secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.RawMaterial.View)))
                .SetMenuAction("New Raw Material", () =>
                {
                    NavigationService.RequestNavigateAction(typeof(RawMaterialEditV), query);
                }, true, null)
                .SetMenuSeparator()
                .SetMenuActionWithName("Finished Goods Inventory", genericReport, secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuActionWithName("Raw Material Inventory", genericReport, secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuActionWithName("Finished Goods Inventory Currency", genericReport, secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)) && configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.MultiCurrencyInPricing))
                .SetMenuActionWithName("Raw Material Inventory Currency", genericReport, secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)) && configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.MultiCurrencyInPricing));
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.Material.View)) && configurationManager.Set<MRPConfiguration>().Get<bool>(x => x.Material.Enable);
        }
        /// <summary>
        /// Filled by property injection, which can only happen after construction, so the
        /// constructor cannot use it.
        /// </summary>
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
    }
}
