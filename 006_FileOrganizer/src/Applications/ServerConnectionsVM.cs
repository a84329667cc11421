/*
 * List view model for server connections. The constructor passes the ServerConnectionEditV type to
 * the base and shows name, address, user and anonymous columns.
 */
using Grassland.Applications;
using FileOrganizer.Domains;

namespace FileOrganizer.Applications
{
    public class ServerConnectionsVM : ListVM<ServerConnection>
    {
        public ServerConnectionsVM() : base(null, typeof(ServerConnectionEditV), null)
        {
            this.SetColumn(x => x.ServerName)
                .SetColumn(x => x.IPAddress)
                .SetColumn(x => x.Username)
                .SetColumn(x => x.Anonymous);
        }
    }
}
