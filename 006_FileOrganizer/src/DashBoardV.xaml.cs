/*
 * Code-behind for a WPF user control that turns drag-over and drag-leave events into boolean flags
 * on view models, so bindings can react while a drag hovers an area. Dashboard flags go to the
 * control's DataContext as a DashBoardVM, and gateway flags go to the sender element's own
 * GatewayVM.
 */
using System.Windows;
using System.Windows.Controls;

namespace FileOrganizer
{
    /// <summary>
    /// Interaction logic for DashBoardV.xaml
    /// </summary>
    public partial class DashBoardV : UserControl
    {
        public DashBoardV()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets DragOver on the dashboard view model; Grid_DragLeave clears it.
        /// </summary>
        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            (this.DataContext as DashBoardVM).DragOver = true;

        }


        private void Grid_DragLeave(object sender, DragEventArgs e)
        {
            (this.DataContext as DashBoardVM).DragOver = false;

        }

        private void Grid_ShareDragOver(object sender, DragEventArgs e)
        {
            (this.DataContext as DashBoardVM).ShareDragOver = true;
        }

        private void Grid_ShareDragLeave(object sender, DragEventArgs e)
        {
            (this.DataContext as DashBoardVM).ShareDragOver = false;
        }
        bool internalOver;
        /// <summary>
        /// Reads the sender's DataContext, so only the hovered gateway item is flagged.
        /// </summary>
        private void Grid_DragGatewayOver(object sender, DragEventArgs e)
        {
            (((sender as FrameworkElement).DataContext as GatewayVM).DragOver) = true;
        }

        private void Grid_DragGatewayLeave(object sender, DragEventArgs e)
        {
        }


        private void Internal_DragGatewayOver(object sender, DragEventArgs e)
        {
            e.Handled = false;
        }

        /// <summary>
        /// Gateway flags are cleared here, and Handled stays false so the event keeps routing to
        /// other handlers.
        /// </summary>
        private void Internal_DragGatewayLeave(object sender, DragEventArgs e)
        {
            e.Handled = false;
            (((sender as FrameworkElement).DataContext as GatewayVM).DragOver) = false;

        }



    }
}
