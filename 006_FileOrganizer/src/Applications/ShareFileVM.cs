/*
 * Plain data holder pairing a shared item with the icon and name shown for it.
 */
namespace FileOrganizer.Applications
{
    public class ShareFileVM
    {
        public System.Windows.Media.ImageSource Icon { get; set; }
        public string Name { get; set; }
        public FileOrganizer.Domains.SharedItem Model { get; set; }
    }
}
