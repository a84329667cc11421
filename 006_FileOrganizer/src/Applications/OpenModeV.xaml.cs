using System.Windows.Controls;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Interaction logic for OpenModeV.xaml
    /// </summary>
    public partial class OpenModeV : UserControl
    {
        /// <summary>
        /// constructor
        /// </summary>
        public OpenModeV(OpenModeVM vm)
        {
            InitializeComponent();
            // Set after InitializeComponent so that bindings declared in the XAML resolve against
            // the injected view model.
            DataContext = vm;
        }
    }
}
