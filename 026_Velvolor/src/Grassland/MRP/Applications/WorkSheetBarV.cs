/*
 * Side bar entry for the WorkSheet domain, registered through the SideBar attribute; it adds
 * nothing beyond the MenuItemV base class.
 */
using Grassland.Infrastructure;
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;

using System.Windows.Controls;
using Grassland.Declarative;


namespace Grassland.MRP.Applications
{
    [SideBar(Domain = typeof(WorkSheet))] 
    public class WorkSheetBarV : MenuItemV
    {
        public WorkSheetBarV()
        {
        }
    }
}
