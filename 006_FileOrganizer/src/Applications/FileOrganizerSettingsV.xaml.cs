/*
 * A settings view whose constructor builds its XAML-defined controls, then binds them to the given
 * view model by making it the data context.
 */
using System.Windows;
using System.Windows.Controls;
using FileOrganizer.Applications;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Interaction logic for FileOrganizerSettingsV.xaml
    /// </summary>
    public partial class FileOrganizerSettingsV : UserControl
    {
        public FileOrganizerSettingsV(FileOrganizerSettingsVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
