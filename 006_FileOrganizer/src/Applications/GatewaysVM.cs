using FileOrganizer.Domains;
using Grassland.Applications;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// The gateways of this server (Setup, Manage Gateways); a gateway opens in FileOrganizerSettingsV.
    /// </summary>
    public class GatewaysVM : ListVM<FileOrganizerConfiguration>
    {
        public GatewaysVM()
            : base(null, typeof(FileOrganizerSettingsV), null)
        {
            this.SetColumn(x => x.Name)
                .SetColumn(x => x.DestinationPath)
                .SetColumn(x => x.Audit.UpdatedDate);
        }
    }
}
