/*
 * Sidebar menu entry for work order requests; the SideBar attribute supplies its header, icon and
 * color.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [SideBar(Header = "Work Order Request", Icon = "File", Color = "LightSkyBlue")]
    public class WorkOrderRequestMenuV : MenuItemV
    {
        public WorkOrderRequestMenuV()
        {

        }
    }
}
