/*
 * Shows one note in a read-only detail view and defines the side-bar menu entry for indirect
 * material issue notes. IMINMenuVM registers three actions: the note list, a new note, and the
 * archive. Each action navigates with a different query. The whole entry is enabled only when the
 * user has View permission and the MRP configuration turns the feature on. The New action is also
 * passed the result of the Create permission check.
 */
using Microsoft.Practices.Unity;
using Grassland.Applications;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.MRP.Applications.IMIN;
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// IMINV.xaml 的交互逻辑
    /// </summary>
    public partial class IMINV : UserControl
    {
        public IMINV(IMINVM vm)
        {
            InitializeComponent();

            DataContext = vm;
        }
    }

    [SideBar(Domain = typeof(IndirectMaterialIssueNote))]
    public class IMINMenuV : MenuItemV
    {}

    public class IMINMenuVM : MenuItemVM
    {
        public IMINMenuVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            Microsoft.Practices.Prism.UriQuery new_query = new Microsoft.Practices.Prism.UriQuery();
            new_query.Add("new", "new");
            Microsoft.Practices.Prism.UriQuery show_archive = new Microsoft.Practices.Prism.UriQuery();
            show_archive.Add("archive", "archive");
            // The plain list and the archive open the same list view and differ only by their
            // query: null here, archive=archive below.
            SetMenuAction("View Indirect Material Issue", () => { NavigationService.RequestNavigateData(typeof(IMINListV), DisplayMode.View, null); })
                .SetMenuAction("New Indirect Material Issue", () => { NavigationService.RequestNavigateAction(typeof(IMINEditV), new_query); }, secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.IndirectMaterialIssueNote.Create)))
                .SetMenuAction("Archive", () => { NavigationService.RequestNavigateData(typeof(IMINListV), DisplayMode.View, show_archive); });
            // Both the permission and the configuration flag are read once, when the menu view
            // model is constructed.
            Enabled = secGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.IndirectMaterialIssueNote.View)) && configurationManager.Set<MRPConfiguration>().Get<bool>(x => x.IndirectMaterialIssueNote.Enable);
        }

        /// <summary>
        /// Performs the same navigation as the first menu action.
        /// </summary>
        private void invokeDefault()
        {
            NavigationService.RequestNavigateData(typeof(IMINListV), DisplayMode.View, null);
        }
    }
}
