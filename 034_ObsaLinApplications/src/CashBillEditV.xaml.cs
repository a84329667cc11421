/*
 * Shows the cash bill editor bound to its view model. It recomputes the line totals whenever the
 * embedded lines grid changes its current cell or a key is released in it, and it takes over
 * mouse-wheel scrolling in the same way as the payment view.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    /// <summary>
    /// CashBillEditV.xaml 的交互逻辑
    /// </summary>
    public partial class CashBillEditV : UserControl
    {
        public CashBillEditV(CashBillEditVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            // Both handlers cast DataContext to CashBillEditVM, so they depend on the view model
            // being set on the line above.
            cashBillLinesV.dataGrid.CurrentCellChanged += this.dataGrid_CurrentCellChanged;
            cashBillLinesV.dataGrid.PreviewKeyUp += this.dataGrid_PreviewKeyUp;
        }

        private void dataGrid_PreviewKeyUp( object sender, KeyEventArgs e ) {
            ( this.DataContext as CashBillEditVM ).CashBillLines.UpdateTotal();
        }

        private void dataGrid_CurrentCellChanged( object sender, System.EventArgs e ) {
            ( this.DataContext as CashBillEditVM ).CashBillLines.UpdateTotal();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
