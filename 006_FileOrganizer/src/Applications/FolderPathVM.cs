/*
 * Defines a view model that holds only a folder's display name.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace FileOrganizer.Applications
{
    public class FolderPathVM : NotificationObject
    {
        public string Name { get; set; }
    }
}
