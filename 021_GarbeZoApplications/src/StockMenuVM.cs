/*
 * Builds the Stock section of the application menu. The constructor registers every entry through
 * one fluent chain after another of SetMenuAction, SetMenuActionWithName and SetMenuSeparator
 * calls, pairing a label and a callback with a flag computed from configuration settings and
 * security rules. Most entries navigate straight to a list, work or action view. The create
 * entries call private handlers that pass a "new" query value, and the report entries share
 * genericReport, which picks a generator or document type from the action name. The section's
 * Enabled state is set last.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using GarbeZo.Common;
using Grassland.Enterprise.Domain.DTO;
using System.Windows;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Menu entries are fixed in the constructor; the configuration and security checks are read
    /// once there, so later settings changes are not reflected until a new instance is built.
    /// </summary>
    public class StockMenuVM : MenuItemVM
    {
        /// <summary>
        /// Filled in by Unity property injection after the constructor runs, so it cannot be used
        /// from inside the constructor.
        /// </summary>
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        /// <summary>
        /// Every entry's flag ANDs a configuration switch, where one applies, with a rule check on
        /// secGuard, so an entry is offered only when the feature is on and the user holds the
        /// named permission.
        /// </summary>
        public StockMenuVM(IConfigurationManager configurationManager,IGrasslandSecurityGuard secGuard)
            : base()
        {
            // Each SetMenuAction call returns the menu item itself, which lets the entries and
            // separators be chained in display order.
            SetMenuAction("View On Orders",()=>NavigationService.RequestNavigateData(typeof(StockOnOrderListV),DisplayMode.View), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
    .                SetMenuAction("View On Requests,", () => NavigationService.RequestNavigateData(typeof(StockOnRequestListV), DisplayMode.View), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View))).SetMenuSeparator()
                .SetMenuAction("View Stock", () => NavigationService.RequestNavigateData(typeof(StockListV), DisplayMode.View),secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x=>x.Stock.View)))
                .SetMenuAction("Serial Search", () => NavigationService.RequestNavigateData(typeof(StockSerialListV), DisplayMode.View), configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x=>x.Product.SerialTracking) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuAction("View Transactions", () => NavigationService.RequestNavigateData(typeof(StockTransactionListV), DisplayMode.View), 
                configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.RecordStockTransaction) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.StockTransaction.View)))
                .SetMenuAction("Stock Level Warning", () => NavigationService.RequestList(typeof(StockLevelWarningListV), DisplayMode.View), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View))).SetMenuSeparator()
                .SetMenuAction("View Stock Receive", () => NavigationService.RequestList(typeof(StockReceiveListV), DisplayMode.View), configurationManager.Set<ERPConfiguration>().Get<bool>(x=>x.StockReceiving.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuAction("Stock Receive", stockReceive,configurationManager.Set<ERPConfiguration>().Get<bool>(x=>x.StockReceiving.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x=>x.Stock.CreateStockReceive)))
                .SetMenuActionWithName("Stock Receive Report",genericReport, configurationManager.Set<ERPConfiguration>().Get<bool>(x=>x.StockReceiving.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)));
            // The separator closing the receive group is added only when the switch gating that
            // group is on.
            if (configurationManager.Set<ERPConfiguration>().Get<bool>(x=>x.StockReceiving.Enable))
            {
                SetMenuSeparator();
            }
            // The issue group mirrors the receive group: viewing needs Stock.View, creating needs
            // Stock.CreateStockIssue, and all three depend on StockIssuing.Enable.
            SetMenuAction("View Stock Issue", () => NavigationService.RequestList(typeof(StockIssuesListV), DisplayMode.View), configurationManager.Set<ERPConfiguration>().Get<bool>(x=>x.StockIssuing.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x=>x.Stock.View)))
                .SetMenuAction("Stock Issue", stockIssue,configurationManager.Set<ERPConfiguration>().Get<bool>(x=>x.StockIssuing.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x=>x.Stock.CreateStockIssue)))
                .SetMenuActionWithName("Stock Issue Report", genericReport,configurationManager.Set<ERPConfiguration>().Get<bool>(x=>x.StockIssuing.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x=>x.Stock.View)));
            if (configurationManager.Set<ERPConfiguration>().Get<bool>(x=>x.StockIssuing.Enable))
            {
                SetMenuSeparator();
            }
            // Transfers need two switches at once, MultipleLocation and StockTransfering.Enable,
            // as well as the permission.
            SetMenuAction("View Stock Transfers", () => NavigationService.RequestNavigateData(typeof(StockTransferListV), DisplayMode.View),
            configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation) && configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.StockTransfering.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x=>x.Stock.View)))
                .SetMenuAction("Stock Transfer", stockTransfer,
                configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation) && configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.StockTransfering.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x=>x.Stock.CreateStockTransfer)))
                .SetMenuActionWithName("Stock Transfer Report", genericReport, 
                configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation) && configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.StockTransfering.Enable) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x=>x.Stock.View)));
            // The nested checks require both switches, matching the AND used on the three transfer
            // entries above.
            if (configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation))
            {
                if (configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.StockTransfering.Enable))
                {
                SetMenuSeparator();
                }
            }
            // The remaining entries depend only on Stock.View, except View Store, View Stock
            // States and Serial Generation, which also need their own configuration switch.
            SetMenuAction("View Stock Movement Reason", () => NavigationService.RequestList(typeof(StockMovementReasonListV), DisplayMode.View), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
    .                           SetMenuAction("New Stock Movement Reason", () => NavigationService.RequestWork(typeof(StockMovementReasonEditV)), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View))).SetMenuSeparator()
                .SetMenuAction("Stock Take", () => NavigationService.RequestNavigateAction(typeof(StockTakeV)),secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View))).SetMenuSeparator()
                .SetMenuActionWithName("Stock Report", genericReport, secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuActionWithName("Stock Detail Report", genericReport, secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuActionWithName("Stock Transaction Report", genericReport, secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuAction("Stock On Hand Report", ()=>NavigationService.RequestWork(typeof(StockOnHandReportConfigurationV)), secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuAction("View Store", () => NavigationService.RequestNavigateData(typeof(StoreListV), DisplayMode.View), 
                        configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
                .SetMenuAction("View Stock States", () => NavigationService.RequestNavigateData(typeof(StockStatesV), DisplayMode.View),
                configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.StockState) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)))
            .SetMenuAction("Serial Generation", () => NavigationService.RequestNavigateAction(typeof(SerialGenerationV)),
                configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.SerialTracking) && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.View)));

            // The whole section is enabled only when quantities are stored per Stock and the user
            // holds Stock.Enable. Any other storing mode disables it even if individual entries
            // are visible.
            Enabled = configurationManager.Set<ERPConfiguration>().Get<StockQuantityStoring>(x => x.Inventory.QuantityStoring) == StockQuantityStoring.Stock && secGuard.Authorized(RuleSet<ERPAuthorizationRules>.Rule(x => x.Stock.Enable));
        }
        /// <summary>
        /// Opens the stock receive editor in create mode; the gating in the constructor requires
        /// Stock.CreateStockReceive for this entry.
        /// </summary>
        void stockReceive()
        {
            UriQuery param = new UriQuery();
            // The "new" key tells the target view to start a fresh record instead of loading an
            // existing one.
            param.Add("new", "new");
            NavigationService.RequestNavigateAction(typeof(StockReceiveEditV), (param));
        }

        /// <summary>
        /// Same pattern as stockReceive, but for the stock issue editor.
        /// </summary>
        void stockIssue()
        {
            UriQuery param = new UriQuery();
            param.Add("new", "new");
            NavigationService.RequestNavigateAction(typeof(StockIssueEditV), (param));
        }

        /// <summary>
        /// Same pattern again, but for the stock transfer editor.
        /// </summary>
        void stockTransfer()
        {
            UriQuery param = new UriQuery();
            param.Add("new", "new");
            NavigationService.RequestNavigateAction(typeof(StockTransferEditV), (param));
        }
    
        /// <summary>
        /// Dispatches on the exact action name, written without spaces, such as
        /// "StockReceiveReport". A name matching none of the six cases does nothing, and each case
        /// rebuilds its own parameters.
        /// </summary>
        void genericReport(string actionName)
        {
            UriQuery param = new UriQuery();
            // The first four cases share one route: the generic report view receives the
            // generator's assembly-qualified type name as targetType and the action name as
            // documentType.
            if (actionName == "StockTransactionReport")
            {
                // The assembly-qualified name lets the receiving view resolve the generator type
                // from a string.
                param.Add("targetType", typeof(Common.DocumentGeneration.StockTransactionReportGenerator).AssemblyQualifiedName);
                param.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), (param));
            }
            if (actionName == "StockReceiveReport")
            {
                param.Add("targetType", typeof(Common.DocumentGeneration.StockReceivedReportGenerator).AssemblyQualifiedName);
                param.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), (param));
            }
            if (actionName == "StockIssueReport")
            {
                param.Add("targetType", typeof(Common.DocumentGeneration.StockIssueReportGenerator).AssemblyQualifiedName);
                param.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), (param));
            }
            if (actionName == "StockTransferReport")
            {
                param.Add("targetType", typeof(Common.DocumentGeneration.StockTransferReportGenerator).AssemblyQualifiedName);
                param.Add("documentType", actionName);
                NavigationService.RequestNavigateAction(typeof(GenericReportGeneratorV), (param));
            }
            // The detail report and the stock report leave the generic view unused and open a
            // document view instead, keyed by the view-item type.
            if (actionName == "StockDetailReport")
            {
                param.Add("targetType", typeof(Common.DocumentGeneration.StockDetailReportGenerator).AssemblyQualifiedName);
                param.Add("documentType", actionName);
                // DocumentName and DocumentType both take the action name, so the document shows
                // as "StockDetailReport".
                DocumentViewData documentViewData = new DocumentViewData();
                documentViewData.DocumentName = actionName;
                documentViewData.DocumentType = actionName;
                NavigationService.RequestDocument(typeof(StockDetailReportDTO), documentViewData);
            }
            // Same document route as the detail report, but typed by StockDetailViewItem instead
            // of StockDetailReportDTO.
            if (actionName == "StockReport")
            {
                param.Add("targetType", typeof(Common.DocumentGeneration.StockDocumentGenerator).AssemblyQualifiedName);
                param.Add("documentType", actionName);
                DocumentViewData documentViewData = new DocumentViewData();
                documentViewData.DocumentName = actionName;
                documentViewData.DocumentType = actionName;
                NavigationService.RequestDocument(typeof(StockDetailViewItem), documentViewData);
            }
        }
    }
}
