/*
 * Declares the Material side bar entry, with its header and logo, through the attribute; all
 * behavior comes from the MenuItemV base.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [SideBarAttribute(Header = "Material", Logo = "pack://application:,,,/Grassland.MRP.Applications;component/Images/32/brick.png")]
    public class MaterialBarV : MenuItemV
    {
        public MaterialBarV()
        {
        }
    }
}
