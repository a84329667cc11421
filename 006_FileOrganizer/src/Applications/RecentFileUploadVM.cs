/*
 * Plain data holder for a recently uploaded file's name, icon and path.
 */
using System.Windows.Media;

namespace FileOrganizer.Applications
{
    public class RecentFileUploadVM
    {
        public string Name { get; set; }
        public ImageSource Icon { get; set; }
        public string Path { get; set; }
    }
}
