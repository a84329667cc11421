/*
 * Focuses the serial entry box when the view loads, and calls SelectSerial on the bound
 * SerialSelectVM when Enter or Return is released.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for SerialTrackingSelectV.xaml
    /// </summary>
    public partial class SerialTrackingSelectV : UserControl
    {
        public SerialTrackingSelectV()
        {
            InitializeComponent();
            this.Loaded += SerialTrackingSelectV_Loaded;
        }

        void SerialTrackingSelectV_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtSerialEnter.Focus();
        }

        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The DataContext must be a SerialSelectVM; with any other value the cast gives null
            // and the call throws.
            if(e.Key==Key.Enter || e.Key==Key.Return  )
            {
                  (DataContext as SerialSelectVM).SelectSerial();
            }

        }

    }
}
