using Microsoft.Practices.Prism.ViewModel;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// The drop zone's idle screen: it holds nothing; files dropped on the zone are taken by
    /// PortalShortcutVM's Drop command, which opens TransferModeV.
    /// </summary>
    public class OpenModeVM : NotificationObject
    {
    }
}
