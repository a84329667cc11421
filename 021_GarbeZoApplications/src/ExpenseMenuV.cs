/*
 * Sidebar menu entry for expenses whose header, icon and color come from the SideBar attribute and
 * whose behavior comes from MenuItemV.
 */
using Grassland.Declarative;
using Grassland.Applications;
using Grassland.Infrastructure;

namespace GarbeZo.Applications
{
    [SideBar(Header = "Expense", Icon = "FileText", Color = "SteelBlue")]
    public class ExpenseMenuV : MenuItemV
    {
        public ExpenseMenuV()
        {
        }
    }
}
