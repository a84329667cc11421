/*
 * Marks an empty menu item class as a sidebar entry headed "Stock" with archive icon and goldenrod
 * color.
 */
using Grassland.Declarative;
namespace GarbeZo.Applications
{
    using Grassland.Applications;
    using Grassland.Infrastructure;

    [SideBar(Header = "Stock", Icon = "Archive", Color = "GoldenRod")]
    public class StockMenuV : MenuItemV
    {
    }
}
