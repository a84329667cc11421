/*
 * Code-behind for the customer detail control: it takes its CustomerVM by constructor injection as
 * the DataContext and handles mouse-wheel scrolling itself.
 */
using Microsoft.Practices.Unity;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class CustomerV : UserControl
    {
        public CustomerV(CustomerVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var scrollviewer = (ScrollViewer)sender;
            // Subtracting Delta scrolls down on a wheel turn toward the user, so one notch of -120
            // moves the offset 120 units down.
            scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
