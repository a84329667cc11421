/*
 * Code-behind for the payment terms list; the PaymentTermsVM passed to the constructor becomes its
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for PaymentTermsV.xaml
    /// </summary>
    public partial class PaymentTermsV : UserControl
    {
        public PaymentTermsV(PaymentTermsVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
