/*
 * Hosts its XAML view and sets the injected DeliveryNotesVM as its data context.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for DeliveryNotesV.xaml
    /// </summary>
    public partial class DeliveryNotesV : UserControl
    {
        public DeliveryNotesV(DeliveryNotesVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
