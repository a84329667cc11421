/*
 * Hosts the payment edit screen, taking its view model through the constructor and making it the
 * binding context.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for PaymentEditV.xaml
    /// </summary>
    public partial class PaymentEditV : UserControl
    {
        public PaymentEditV(PaymentEditVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
