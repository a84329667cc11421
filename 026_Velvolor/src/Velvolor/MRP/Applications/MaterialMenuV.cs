using Velvolor.Applications;
using Velvolor.Infrastructure;

namespace Velvolor.MRP.Applications
{
    /// <summary>
    /// Top-level "Material" group in the side bar.
    /// </summary>
    [SideBar(Header = "Material", Icon = "Cube", Color = "Blue")]
    public class MaterialMenuV : MenuItemV
    { }

}
