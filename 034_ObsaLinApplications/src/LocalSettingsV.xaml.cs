/*
 * Hosts its XAML view and sets the injected LocalSettingsVM as its data context.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for LocalSettingsV.xaml
    /// </summary>
    public partial class LocalSettingsV : UserControl
    {
        public LocalSettingsV(LocalSettingsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
