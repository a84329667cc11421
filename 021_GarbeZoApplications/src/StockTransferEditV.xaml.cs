/*
 * Code-behind for the stock transfer edit view that binds its view model and handles mouse-wheel
 * scrolling inside a ScrollViewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    /// <summary>
    /// StockTransferEditV.xaml 的交互逻辑
    /// </summary>
    public partial class StockTransferEditV : UserControl
    {
        public StockTransferEditV(StockTransferEditVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Delta is positive when the wheel turns up, so subtracting it scrolls up. Marking the
            // event handled keeps inner controls from using the wheel.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
