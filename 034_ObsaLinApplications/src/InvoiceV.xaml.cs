/*
 * Invoice view that receives its view model through the constructor and uses it as the data
 * context.
 */
using System.Windows.Input;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for InvoiceV.xaml
    /// </summary>
    public partial class InvoiceV 
    {
        public InvoiceV(InvoiceVM vm)
        {
            InitializeComponent();

            DataContext = vm;
        }
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollviewer = (System.Windows.Controls.ScrollViewer)sender;
            // Delta is positive when the wheel turns away from the user, so 120 moves the offset
            // up 120; marking the event handled stops further handling of it.
            scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
