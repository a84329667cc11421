/*
 * List view type for server connections, adding nothing to ListV.
 */
using Grassland.Applications;

namespace FileOrganizer.Applications
{
    public class ServerConnectionsV : ListV
    {
    }
}
