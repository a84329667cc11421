/*
 * Code-behind that takes its view model by constructor and binds it as DataContext.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Grassland.Infrastructure;

namespace GarbeZo.Applications
{
    public partial class StockReceiveEditV : UserControl
    {
        public StockReceiveEditV(StockReceiveEditVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
        void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // Scrolls by the raw wheel delta, so a delta of 120 moves the view up 120 units.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            // Marking the event handled stops inner controls from also taking the wheel.
            e.Handled = true;
        }
    }
}
