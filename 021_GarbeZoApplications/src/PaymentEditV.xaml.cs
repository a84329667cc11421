/*
 * Code-behind for the payment edit control; after the XAML loads, the injected PaymentEditVM
 * becomes its DataContext, so its bindings resolve against that view model.
 */
using GarbeZo.Applications;
using System.Windows.Controls;

namespace GarbeZo.Applications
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
