/*
 * Builds the work sheet menu entry with three chained actions: the list of open sheets, a form for
 * a new sheet, and the archive list. The boolean passed with each action is true for the two lists
 * and comes from the WorkSheet Create rule for the new-sheet action. The whole entry's Enabled
 * state follows the WorkSheet View rule.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    public class WorkSheetBarVM : MenuItemVM
    {
        public WorkSheetBarVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard) : base()
        {
            // Built once and captured by the New Work Sheet lambda, so every click sends the same
            // "new"="new" query to the edit view.
            var query = new UriQuery();
            query.Add("new", "new");
            SetMenuAction("View Work Sheet", () => NavigationService.RequestNavigateData(typeof(WorkSheetsV)), true).SetMenuAction("New Work Sheet", () => {
                NavigationService.RequestNavigateAction(typeof(WorkSheetEditV), query);
            }, secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkSheet.Create)))
            .SetMenuAction("Archive", ()=>NavigationService.RequestNavigateData(typeof(WorkSheetsAsyncV)), true);
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkSheet.View));

        }
    }
}
