/*
 * Declares the view for a sidebar menu entry, tied by the SideBar attribute to the
 * IndirectMaterialIssueNote domain type, with no behaviour beyond what MenuItemV provides.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Grassland.MRP.Common;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Business;

namespace Grassland.MRP.Applications
{
    [SideBar(Domain = typeof(IndirectMaterialIssueNote))]
    public class IMINBarV : MenuItemV
    {
        public IMINBarV()
        {
        }
    }
}
