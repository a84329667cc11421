/*
 * Code-behind for a line-item grid. Text typed in an auto-complete box is passed as a query to the
 * PurchaseOrderLinesVM that is the grid's DataContext, and Enter is swallowed there. Grid edits
 * are committed on each cell move, and key presses on a cell start editing.
 */
using GarbeZo.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    /// <summary>
    /// PurchaseOrderLinesEditV.xaml 的交互逻辑
    /// </summary>
    public partial class PurchaseOrderLinesEditV : UserControl
    {
        public PurchaseOrderLinesEditV()
        {
            InitializeComponent();
        }
        
        private void AutoCompleteTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (this.dataGrid.DataContext as PurchaseOrderLinesVM).Query((sender as TextBox).Text);
        }

        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Committing the whole row on every current-cell change pushes edits to the bound item
            // as the user moves between cells.
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                (e.OriginalSource as DataGridCell).Focus();
                // The cell is focused first so it becomes current, and BeginEdit then opens that
                // cell.
                dataGrid.BeginEdit(e);
            }
        }
        
        private void AutoCompleteTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }
    }

}
