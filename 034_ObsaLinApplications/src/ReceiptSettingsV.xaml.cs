/*
 * Code-behind for the receipt settings view; the injected ReceiptSettingsVM becomes its
 * DataContext once the XAML has loaded.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for ReceiptSettingsV.xaml
    /// </summary>
    public partial class ReceiptSettingsV : UserControl
    {
        public ReceiptSettingsV(ReceiptSettingsVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
