using Velvolor.Infrastructure;
using Velvolor.Applications;
using Velvolor.Enterprise.Applications;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;

using System.Windows.Controls;


namespace Velvolor.MRP.Applications
{
    /// <summary>
    /// Registers this menu item as the side-bar entry for WorkSheet.
    /// </summary>
    [SideBar(Domain = typeof(WorkSheet))] 
    public class WorkSheetBarV : MenuItemV
    {
        public WorkSheetBarV()
        {
        }
    }
}
