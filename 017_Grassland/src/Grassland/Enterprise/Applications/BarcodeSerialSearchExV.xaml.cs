/*
 * Code-behind for the barcode search view: once the control has loaded, it puts keyboard focus in
 * txtCodeDetected so typed or scanned codes go there.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    public partial class BarcodeSerialSearchExV : UserControl
    {
        public BarcodeSerialSearchExV()
        {
            InitializeComponent();
            this.Loaded += BarcodeSerialSearchExV_Loaded;
        }

        private void BarcodeSerialSearchExV_Loaded(object sender, RoutedEventArgs e)
        {
            txtCodeDetected.Focus();
        }
    }
}
