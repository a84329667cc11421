using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// The serial entry shown on a document line; its DataContext is the line's
    /// SerialTrackingLineExtensionVM, whose Controller is the SerialTrackingExtension.
    /// </summary>
    public partial class SerialTrackingExtensionV : UserControl
    {
        public SerialTrackingExtensionV()
        {
            InitializeComponent();
        }
    }
}
