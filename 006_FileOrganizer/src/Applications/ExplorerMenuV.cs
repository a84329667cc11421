/*
 * Builds the "Explore" side-bar menu, whose entries each send the work area to ExplorerV with an
 * "id" query. The constructor adds one entry per stored configuration. Later, each
 * ServerGatewayAddedEvent replaces the entries with the readable gateways in the event's list, and
 * these also pass the server's name. The handler posts that rebuild to the SynchronizationContext
 * captured in the constructor, so Items is changed on that context's thread.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace FileOrganizer.Applications
{
    [SideBar(Header = "Explore", Icon = "FolderOutlinepenOutline")]
    public class ExplorerMenuV
    : MenuItemV
    {
        public ExplorerMenuV()
        {

        }
    }

    public class ExplorerMenuVM
    : MenuItemVM
    {
        /// <summary>
        /// Set once in the constructor and read by receiveGateways for every later event.
        /// </summary>
        SynchronizationContext currentContext;
        public ExplorerMenuVM(IServiceBase<FileOrganizerConfiguration> fileOrganizerConfigurations, ILocalSettingsManager localSettingsManager, IUnityContainer container, IEventAggregator eventService)
        {
            var configurations = fileOrganizerConfigurations.GetCollection();
            // Must be taken here, while the constructor runs on the view model's thread; later
            // posts are queued back to this context.
            currentContext = SynchronizationContext.Current;
            // Each lambda captures its own x, so every entry navigates with the id of the
            // configuration it was built from.
            configurations.ToList().ForEach(x => SetMenuAction(x.Name, () =>
            {
                UriQuery query = new UriQuery();
                query.Add("id", x.Id.ToString());
                NavigationService.RequestWork(typeof(ExplorerV), query);
            }));
            eventService.GetEvent<ServerGatewayAddedEvent>().Subscribe(receiveGateways);
        }
        /// <summary>
        /// Only forwards the list, so the event's thread never touches the menu items directly.
        /// </summary>
        private void receiveGateways(List<ConfigurationDTO> items)
        {
            currentContext.Post(new SendOrPostCallback(addGateways), items);
        }
        void addGateways(object state)
        {
            // Clearing first makes each event replace the whole menu, including the entries from
            // local configurations. Without it, repeated events would add duplicate entries.
            this.Items.Clear();
            var list = state as List<ConfigurationDTO>;
            foreach (var dto in list.Where(x=>x.ReadAccess))
            {
                // The foreach variable is fresh in each iteration, so each closure keeps its own
                // dto.
                SetMenuAction(dto.Name, () =>
                {
                    UriQuery query = new UriQuery();
                    query.Add("id", dto.Id.ToString());
                    // The server's name tells the explore view that the id refers to a gateway on
                    // that server, and whose proxy to ask.
                    query.Add("remote", dto.ServerName);
                    NavigationService.RequestWork(typeof(ExplorerV), query);
                });
            }
            // Re-reads the cleared and refilled Items so the side bar shows the new entries.
            this.ItemsView.Refresh();
        }

    }
}
