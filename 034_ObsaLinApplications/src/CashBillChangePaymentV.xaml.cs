/*
 * Shows the payment-change form bound to the view model it is given, and replaces the scroll
 * viewer's built-in mouse-wheel scrolling with its own.
 */
namespace ObsaLin.Applications {
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for CashBillChangePaymentV.xaml
    /// </summary>
    public partial class CashBillChangePaymentV : UserControl {
        public CashBillChangePaymentV( CashBillChangePaymentVM vm ) {
            this.InitializeComponent();
            this.DataContext = vm;
        }

        private void ScrollViewer_PreviewMouseWheel( object sender, MouseWheelEventArgs e ) {
            var scv = ( ScrollViewer )sender;
            // Rolling the wheel down gives a negative delta, so the offset grows and the content
            // moves down; marking the event handled stops the default scroll from also running.
            scv.ScrollToVerticalOffset( scv.VerticalOffset - e.Delta );
            e.Handled = true;
        }
    }
}
