/*
 * List view type for audit logs, adding nothing to ListV.
 */
using Grassland.Applications;

namespace FileOrganizer.Applications
{
    public class AuditLogsV : ListV
    {
    }
}
