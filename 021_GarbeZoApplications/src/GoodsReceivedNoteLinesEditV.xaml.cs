/*
 * Code-behind for the note's line grid: search text goes to the purchase order lines query, and
 * keys drive cell editing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class GoodsReceivedNoteLinesEditV : UserControl
    {
        public GoodsReceivedNoteLinesEditV()
        {
            InitializeComponent();
        }

        private void AutoCompleteTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (dataGrid.DataContext as PurchaseOrderLinesVM).Query((sender as TextBox).Text);
        }

        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Commits the whole row each time the current cell moves, so edits are saved as the
            // user tabs between cells.
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void dataGrid_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only a key pressed on a cell itself focuses that cell and starts editing, so typing
            // goes straight into the cell.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                (e.OriginalSource as DataGridCell).Focus();
                dataGrid.BeginEdit(e);
            }
        }

        private void AutoCompleteTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Enter is marked handled in the search box so it does not travel further.
                e.Handled = true;
            }
        }
    }
}
