using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    public partial class MainTabShortcutV : UserControl
    {
        /// <summary>
        /// The ribbon's drop zone: shows the screen PortalShortcutVM switches to.
        /// </summary>
        public MainTabShortcutV(PortalShortcutVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
