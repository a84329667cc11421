/*
 * Code-behind that loads the delivery notes list control and makes the DeliveryNotesAsyncVM passed
 * in its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for DeliveryNotesAsyncV.xaml
    /// </summary>
    public partial class DeliveryNotesAsyncV : UserControl
    {
        public DeliveryNotesAsyncV(DeliveryNotesAsyncVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
