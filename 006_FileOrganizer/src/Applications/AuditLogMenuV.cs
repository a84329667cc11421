/*
 * Menu item view marked with a SideBar attribute giving the Audit Log header and History icon.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Infrastructure;

namespace FileOrganizer.Applications
{
    [SideBar(Header = "Audit Log", Icon = "History")]
    public class AuditLogMenuV : MenuItemV
    {
    }
}
