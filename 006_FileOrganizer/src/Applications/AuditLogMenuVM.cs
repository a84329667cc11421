/*
 * Builds the audit-log menu with one entry per local configuration, and each entry navigates to
 * AuditLogsV with that configuration's id. When a ServerGatewayAddedEvent arrives, its handler
 * posts the gateway list to the synchronization context captured at construction. There the items
 * are cleared and rebuilt with one entry per readable gateway, and each of these adds remote=true
 * to the query. The items view is then refreshed so the rebuilt entries show.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Applications;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

namespace FileOrganizer.Applications
{
    public class AuditLogMenuVM : MenuItemVM
    {
        private SynchronizationContext currentContext;
        public AuditLogMenuVM(IEventAggregator eventService, IServiceBase<FileOrganizerConfiguration> fileOrganizerConfigurations)
        {
            // Captured on the constructing thread so that addGateways later runs on this same
            // context rather than on the event publisher's thread.
            currentContext = SynchronizationContext.Current;

            var fileOrganizerSettings = fileOrganizerConfigurations.GetCollection();
            fileOrganizerSettings.ToList().ForEach(x =>
                {
                    base.SetMenuAction(x.Name, () =>
                    {
                        var queryString = new UriQuery();
                        queryString.Add("id", x.Id.ToString());

                        base.NavigationService.RequestWork(typeof(AuditLogsV), queryString);
                    });
                }
                );

            eventService.GetEvent<ServerGatewayAddedEvent>().Subscribe(receiveGateways);
        }

        private void receiveGateways(List<ConfigurationDTO> items)
        {
            currentContext.Post(addGateways, items);
        }

        private void addGateways(object state)
        {
            base.Items.Clear();

            var items = state as List<ConfigurationDTO>;
            // Gateways without ReadAccess get no entry. Each lambda captures its own dto, since a
            // foreach variable is fresh on each iteration.
            foreach (var dto in items.Where(x => x.ReadAccess))
            {
                this.SetMenuAction(dto.Name, () =>
                {
                    var queryString = new UriQuery();
                    queryString.Add("id", dto.Id.ToString());
                    queryString.Add("remote", "true");

                    base.NavigationService.RequestWork(typeof(AuditLogsV), queryString);
                });
            }

            base.ItemsView.Refresh();
        }
    }
}
