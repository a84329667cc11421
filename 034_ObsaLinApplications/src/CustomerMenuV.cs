/*
 * Side-bar menu entry for customers, with its header, icon and colour set by the attribute.
 */
using Grassland.Declarative;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    [SideBarAttribute(Header = "Customer", Icon = "Users", Color = "Skyblue")]
    public class CustomerMenuV : Grassland.Applications.MenuItemV
    {
    }
}
