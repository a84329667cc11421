/*
 * Adds an empty dashboard menu item whose sidebar header, icon and color come from the SideBar
 * attribute.
 */
using Grassland.Declarative;
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;

namespace ObsaLin.Applications
{
    [SideBar(Header = "Dashboard", Icon = "BarChartOutline", Color = "#1e1e1e")]
    public class DashboardMenuV : MenuItemV
    { }
}
