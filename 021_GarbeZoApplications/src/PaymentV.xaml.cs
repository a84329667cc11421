/*
 * Code-behind for the payment view; the given PaymentVM becomes its data context.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class PaymentV : UserControl
    {
        public PaymentV(PaymentVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
