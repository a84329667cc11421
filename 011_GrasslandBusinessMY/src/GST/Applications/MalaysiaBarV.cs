/*
 * Adds a Malaysia GST sidebar menu with two entries, each asking the navigation service to open a
 * report-generator view with a query parameter. The menu is enabled only when GSTEnable is set in
 * the Malaysia business configuration. The view class only carries the sidebar logo and header.
 */
#region Reference
using Grassland.Applications;
using Grassland.Declarative;
using ObsaLin.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
#endregion

namespace Grassland.Business.MY.GST.Applications
{
    public class MalaysiaBarVM : MenuItemVM
    {
        public MalaysiaBarVM(IConfigurationManager configurationManager)
        {
            // SetMenuAction returns the item, so the calls chain: the first entry passes
            // documentType to the GAF generator, and the second passes GSTFillingGenerator's
            // assembly-qualified name as targetType.
            this.SetMenuAction("GST Auditing File", () => { this.NavigationService.RequestWork(typeof(Grassland.Business.MY.Utilities.GAFReportGeneratorV), new UriQuery { { "documentType", "MYGSTReport" } }); })
                .SetMenuAction("GST Filling", () => { this.NavigationService.RequestWork(typeof(GenericReportGeneratorV), new UriQuery { { "targetType", typeof(GSTFillingGenerator).AssemblyQualifiedName } }); });
            // Read once, when the view model is built.
            this.Enabled = configurationManager.Set<MalaysiaBusinessConfiguration>().Get(x => x.GSTEnable);
        }
    }

    [SideBar(Logo = "pack://application:,,,/Grassland.Business.MY;component/GST/Applications/Images/flag_malaysia.png", Header = "Malaysia GST")]
    public class MalaysiaBarV : MenuItemV
    {
        public MalaysiaBarV()
        {

        }
    }
}
