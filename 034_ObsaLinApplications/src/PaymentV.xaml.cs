/*
 * Code-behind that binds the view to the view model it is given and scrolls its scroll viewer by
 * the raw mouse-wheel delta.
 */
namespace ObsaLin.Applications
{
    using System.Windows.Input;

    public partial class PaymentV 
    {
        public PaymentV(PaymentVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (System.Windows.Controls.ScrollViewer) sender;
            // Wheel delta 120 at offset 300 gives offset 180; handling the event stops the default
            // scroll step.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
