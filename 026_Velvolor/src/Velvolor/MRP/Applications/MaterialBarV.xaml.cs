using System.Windows;
using System.Windows.Controls;
using Velvolor.Applications;
using Velvolor.Infrastructure;

namespace Velvolor.MRP.Applications
{
    /// <summary>
    /// Registers this menu in the sidebar under the Material header with the brick icon.
    /// </summary>
    [SideBarAttribute(Header = "Material", Logo = "pack://application:,,,/Velvolor.MRP.Applications;component/Images/32/brick.png")]
    public class MaterialBarV : MenuItemV
    {
        public MaterialBarV()
        {
        }
    }
}
