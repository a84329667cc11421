/*
 * Declares the top-level Material side-bar group with its header, icon and colour.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [SideBar(Header = "Material", Icon = "Cube", Color = "Blue")]
    public class MaterialMenuV : MenuItemV
    { }

}
