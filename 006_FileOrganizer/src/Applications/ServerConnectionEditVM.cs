/*
 * Work view model for editing a ServerConnection, adding nothing to WorkVM.
 */
using FileOrganizer.Domains;
using Grassland.Applications;

namespace FileOrganizer.Applications
{
    public class ServerConnectionEditVM : WorkVM<ServerConnection>
    {
        public ServerConnectionEditVM()
        {
        }
    }
}
