/*
 * Builds the Gateway side-bar entry: its view model reads the stored gateway configurations once,
 * in its constructor, and adds one menu action per gateway, which asks the navigation service for
 * MainV with that gateway's id as a query parameter.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace FileOrganizer.Applications
{
    [SideBar(Header = "Gateway", Icon = "Archive")]
    public class GatewayMenuV
    : MenuItemV
    {
        public GatewayMenuV()
        {

        }
    }

    /// <summary>
    /// Side menu with one entry per local gateway, opening its drop screen.
    /// </summary>
    public class GatewayMenuVM
    : MenuItemVM
    {
        public GatewayMenuVM(IServiceBase<FileOrganizerConfiguration> fileOrganizerConfigurations, ILocalSettingsManager localSettingsManager)
        {
            var configurations = fileOrganizerConfigurations.GetCollection();
            configurations.ToList().ForEach(x => SetMenuAction(x.Name, () =>
            {
                UriQuery query = new UriQuery();
                // The id travels as text; MainVM parses it back with Convert.ToInt32 and compares
                // it with the shown gateway's id to decide whether to reuse the open view.
                query.Add("id", x.Id.ToString());
                NavigationService.RequestWork(typeof(MainV), query);
            }));
            // Client installs cannot use local gateways, so the whole menu is disabled.
            if (localSettingsManager.IsClient)
            {
                Enabled = false;
            }
        }
    }
}
