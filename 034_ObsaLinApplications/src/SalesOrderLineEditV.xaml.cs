/*
 * Code-behind for the order lines grid: a key press on a cell starts editing it, and moving to
 * another cell commits the row and recomputes totals.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SalesOrderLinesEditV.xaml
    /// </summary>
    public partial class SalesOrderLinesEditV : UserControl
    {
        public SalesOrderLinesEditV()
        {
            InitializeComponent();
            dataGrid.CurrentCellChanged += new System.EventHandler<System.EventArgs>(dataGrid_CurrentCellChanged);
            dataGrid.PreviewKeyDown += DataGrid_PreviewKeyDown;
        }

        /// <summary>
        /// Only keys whose source is the cell itself start editing; keys from an editor inside the
        /// cell pass through unchanged.
        /// </summary>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                (e.OriginalSource as DataGridCell).Focus();
                dataGrid.BeginEdit(e);
            }
        }

        /// <summary>
        /// Committing the whole row first lets UpdateTotal see the edited values; the DataContext
        /// is expected to be a SalesOrderLinesVM.
        /// </summary>
        private void dataGrid_CurrentCellChanged(object sender, System.EventArgs e)
        {
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            (this.DataContext as SalesOrderLinesVM).UpdateTotal();
        }
    }
}
