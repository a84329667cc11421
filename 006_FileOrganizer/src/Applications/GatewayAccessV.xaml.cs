using System.Windows;
using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Interaction logic for GatewayAccessV.xaml
    /// </summary>
    public partial class GatewayAccessV
    {
        public GatewayAccessV()
        {
            // InitializeComponent creates userSearch from the XAML, so the field stays null until
            // this call returns.
            InitializeComponent();
        }
    }
}
