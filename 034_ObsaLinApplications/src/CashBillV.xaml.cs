/*
 * Code-behind for the cash bill view: it binds the supplied view model and handles mouse-wheel
 * scrolling itself.
 */
using Grassland.Applications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CashBillV.xaml
    /// </summary>
    public partial class CashBillV : UserControl
    {
        public CashBillV(CashBillVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // Wheel-up gives a positive delta, so a delta of 120 moves the offset up by 120;
            // marking the event handled stops further handling.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
