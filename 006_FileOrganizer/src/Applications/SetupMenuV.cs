/*
 * Builds the "Setup" side-bar menu as one chain of entries, each opening a view through
 * NavigationService. List views open in a window via RequestList, and edit views open via
 * RequestWork. The gateway and access-rights entries are given the flag
 * localSettingsManager.IsClient == false, while the two server-connection entries are added
 * without it. One more entry follows, chosen by IsServer: server address for a server, client
 * setup otherwise.
 */
using FileOrganizer.Domains;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace FileOrganizer.Applications
{
    [SideBar(Header = "Setup", Icon = "Cogs")]
    public class SetupMenuV
    : MenuItemV
    {
        public SetupMenuV()
        {

        }
    }

    public class SetupMenuVM
    : MenuItemVM
    {
        public SetupMenuVM(ILocalSettingsManager localSettingsManager)
        {
            // Each SetMenuAction or SetMenu call returns the object the next call in the chain is
            // made on.
            SetMenuAction("Manage Gateways", () =>
            {
                NavigationService.RequestList(typeof(GatewaysV), displayMode: Grassland.Infrastructure.DisplayMode.Window);
            }, localSettingsManager.IsClient == false)
            .SetMenuAction("New Gateway",  () =>
            {
                var query = new UriQuery();
                // Sends a "new" parameter instead of an "id", unlike the explore entries that open
                // an existing configuration.
                query.Add("new", "new");
                NavigationService.RequestWork(typeof(FileOrganizerSettingsV), query);
            }, localSettingsManager.IsClient == false)
            .SetMenu("Access Rights", () => 
            {
                NavigationService.RequestList(typeof(AccessRightsV), displayMode: Grassland.Infrastructure.DisplayMode.Window); 
            }, show: localSettingsManager.IsClient == false)
            .SetMenuAction("Servers", () =>
            {
                NavigationService.RequestList(typeof(ServerConnectionsV), displayMode: Grassland.Infrastructure.DisplayMode.Window);
            })
             .SetMenuAction("New server", () => 
            {
                NavigationService.RequestWork(typeof(ServerConnectionEditV));
            });
            // Only IsServer decides here, so any settings that are not a server get the client
            // setup entry.
            if (localSettingsManager.IsServer)
            {
                SetMenu("Server Address", () => 
                    NavigationService.RequestWork(typeof(ServerAddressV)));
            }
            else
            {
                SetMenu("Client Setup", () => 
                    NavigationService.RequestWork(typeof(ClientSetupV)));
            }
        }
    }
}
