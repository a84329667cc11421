/*
 * Code-behind for the payment term editor; the PaymentTermEditVM passed to the constructor becomes
 * its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for PaymentTermEditV.xaml
    /// </summary>
    public partial class PaymentTermEditV : UserControl
    {
        public PaymentTermEditV(PaymentTermEditVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
