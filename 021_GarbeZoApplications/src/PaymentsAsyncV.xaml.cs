/*
 * Code-behind that builds the payments list control and binds it to the view model it receives.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for PaymentsAsyncV.xaml
    /// </summary>
    public partial class PaymentsAsyncV : UserControl
    {
        public PaymentsAsyncV(PaymentsAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
