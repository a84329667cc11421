/*
 * Code-behind for the payment method edit control, which receives its view model through the
 * constructor and binds it as DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// PaymentMethodEditV.xaml 的交互逻辑
    /// </summary>
    public partial class PaymentMethodEditV : UserControl
    {
        public PaymentMethodEditV(PaymentMethodEditVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
