/*
 * Builds the sidebar menu for indirect material issue notes. The constructor registers three
 * actions in one fluent chain, and each action navigates to its own view through
 * NavigationService. The injected security guard gates the create action and the whole item on
 * authorization rules.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Applications;
using Grassland.MRP.Common;
using ObsaLin.Common;
using Grassland.Domain;

namespace Grassland.MRP.Applications
{
    public class IMINBarVM : MenuItemVM
    {
        public IMINBarVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard) 
        {
            // The create action's closure captures this single query, so every click navigates
            // with new=new.
            UriQuery query = new UriQuery(); query.Add("new", "new");

            SetMenuAction("View Indirect Material Issue", () =>
            {
                NavigationService.RequestNavigateData(typeof(IMINsV));

            }, true)
            .SetMenuAction("New Indirect Material Issue", () =>
            {
                // This uses RequestNavigateAction with the query, while the two listing actions
                // use RequestNavigateData with no parameters.
                NavigationService.RequestNavigateAction(typeof(IMINEditV), query);

            }, secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.IndirectMaterialIssueNote.Create)))
            .SetMenuAction("Archive", () =>
            {
                NavigationService.RequestNavigateData(typeof(IMINsAsyncV));

            }, true);

            // Enabled follows only the View rule, while each action receives its own flag in the
            // chain above.
            this.Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.IndirectMaterialIssueNote.View));

        }

        private void ViewAll()
        {
            NavigationService.RequestNavigateData(typeof(IMINsAsyncV));
        }

        private void New()
        {
            NavigationService.RequestNavigateData(typeof(IMINsV));
        }
    }
}
