/*
 * Builds the Material side bar menu: navigation entries for materials and raw materials, then four
 * inventory report entries that raise document requests. The injected security guard and one
 * enterprise configuration flag are read once in the constructor and passed as plain booleans.
 * Later changes to either are therefore not seen by this instance. Report entries call the issue
 * methods, which use the property-injected interaction service only when an entry is chosen.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Unity;
using GarbeZo.Common;
using Grassland.Enterprise.Common;

namespace Grassland.MRP.Applications
{
    public class MaterialBarVM : MenuItemVM
    {
        public MaterialBarVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // One query with the single entry new=new is shared by both New entries, for
            // MaterialEditV and RawMaterialEditV.
            UriQuery query = new UriQuery();
            query.Add("new", "new");

            // Entries are added in display order, and separators split materials, raw materials
            // and inventory reports. The third argument carries the permission result for each
            // entry. The currency reports pass when stock viewing is allowed and
            // multi-currency pricing is enabled in the enterprise configuration.
            SetMenuAction("View Materials", () => this.NavigationService.RequestNavigateData(typeof(MaterialsV)))
                .SetMenuAction("New Material", () => this.NavigationService.RequestNavigateAction(typeof(MaterialEditV), query), secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.Material.Create))).SetMenuSeparator()
                .SetMenuAction("View Raw Materials", () => this.NavigationService.RequestNavigateData(typeof(RawMaterialListV)), secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.RawMaterial.View)))
                .SetMenuAction("New Raw Material", () => this.NavigationService.RequestNavigateAction(typeof(RawMaterialEditV), query)).SetMenuSeparator()
                .SetMenuAction("Finished Goods Inventory", () => this.issueFinishedGoodsInventory(), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View))).SetMenuAction("Raw Material Inventory", () => this.issueRawMaterialInventory(), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuAction("Finished Goods Inventory Currency", () => this.issueFinishedGoodsInventoryCurrency(), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)) && configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.MultiCurrencyInPricing)).SetMenuAction("Raw Material Inventory Currency", () => this.issueRawMaterialInventoryCurrency(), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)) && configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.MultiCurrencyInPricing));
            // The bar's own Enabled flag depends only on Material.View, regardless of the flags
            // given to individual entries.
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.Material.View));
        }

        #region service

        /// <summary>
        /// Unity fills this after the constructor. The constructor only stores lambdas, so the
        /// issue methods read this property when an entry is chosen, by which time it is set.
        /// </summary>
        [Dependency]
        public Grassland.Applications.GrasslandInteractionService InteractionService
        {
            get;
            set;
        }

        #endregion service

        #region menu

        /// <summary>
        /// Each report method sends a display name and a report type key but no record Id, so the
        /// request covers the whole inventory rather than one document.
        /// </summary>
        private void issueFinishedGoodsInventory()
        {
            InteractionDocument document = new InteractionDocument();
            document.Parameters.DocumentName = "Finished Goods Inventory";
            document.Parameters.DocumentType = "FinishedGoodInventory";
            this.InteractionService.Raise(document);
        }

        private void issueRawMaterialInventory()
        {
            InteractionDocument document = new InteractionDocument();
            document.Parameters.DocumentName = "Raw Material Inventory";
            document.Parameters.DocumentType = "RawMaterialInventory";
            this.InteractionService.Raise(document);
        }

        /// <summary>
        /// The currency variants follow the same pattern, with type keys ending in Currency.
        /// </summary>
        private void issueFinishedGoodsInventoryCurrency()
        {
            InteractionDocument document = new InteractionDocument();
            document.Parameters.DocumentName = "Finished Goods Inventory Currency";
            document.Parameters.DocumentType = "FinishedGoodInventoryCurrency";
            this.InteractionService.Raise(document);
        }

        private void issueRawMaterialInventoryCurrency()
        {
            InteractionDocument document = new InteractionDocument();
            document.Parameters.DocumentName = "Raw Material Inventory Currency";
            document.Parameters.DocumentType = "RawMaterialInventoryCurrency";
            this.InteractionService.Raise(document);
        }

        #endregion menu
    }
}
