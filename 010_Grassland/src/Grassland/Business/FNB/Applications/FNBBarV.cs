/*
 * Defines the FNB side-bar entry, whose attribute sets its header, icon and color, and its view
 * model, which registers two menu actions that navigate to layout settings and to order point
 * editing.
 */
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Declarative;
using ObsaLin.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;

namespace Grassland.Business.FNB.Applications
{
    [SideBar(Header = "FNB", Icon = "Cutlery", Color = "#444")]
    public class FNBBarV : MenuItemV
    {
        public FNBBarV()
        {
        }
    }

    public class FNBBarVM : MenuItemVM
    {
        public FNBBarVM(IConfigurationManager configurationManager)
        {
            SetMenuAction("Layout Settings", () => this.NavigationService.RequestNavigateAction(typeof(LayoutSettingsV)));
            // Order point settings open their view in Edit mode and pass that mode as navigation
            // data.
            SetMenuAction("Order Point Settings", () => this.NavigationService.RequestNavigateData(typeof(OrderPointsV), DisplayMode.Edit));
            // Enabled mirrors Retail.EnableOrderPoint, read once from configuration when the view
            // model is built.
            this.Enabled = configurationManager.Set<CRMConfiguration>().Get(x => x.Retail.EnableOrderPoint);
        }

        private void OrderPointSettings()
        {
            this.NavigationService.RequestNavigateData(typeof(OrderPointsV), DisplayMode.Edit);

        }

        private void LayoutSettings()
        {
            this.NavigationService.RequestNavigateAction(typeof(LayoutSettingsV));
        }
    }
}
