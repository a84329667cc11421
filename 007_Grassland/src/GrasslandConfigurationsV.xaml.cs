/*
 * Builds the configuration view from its XAML and binds it to the GrasslandConfigurationsVM passed
 * to its constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland
{
    /// <summary>
    /// Interaction logic for GrasslandConfigurationsV.xaml
    /// </summary>
    public partial class GrasslandConfigurationsV : UserControl
    {
        public GrasslandConfigurationsV(GrasslandConfigurationsVM vm)
        {
            this.InitializeComponent();

            this.DataContext = vm;

        }
    }
}
