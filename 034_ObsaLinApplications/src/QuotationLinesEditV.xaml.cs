/*
 * Code-behind for a view that edits quotation lines in a data grid: text typed in an auto-complete
 * box becomes a view-model query, moving between cells commits the row, and key presses on a cell
 * open it for editing.
 */
namespace ObsaLin.Applications
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Input;


    /// <summary> Interaction logic for Quotation Lines Editing View. </summary>
    public partial class QuotationLinesEditV : UserControl
    {
      public QuotationLinesEditV()
      {
        this.InitializeComponent();
      }

      private void AutoCompleteTextBox_TextChanged(object sender, TextChangedEventArgs e)
      {
        (this.dataGrid.DataContext as QuotationLinesVM).Query((sender as TextBox).Text);
      }

      private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
      {
        // Commits the whole row each time the current cell moves, so edits reach the bound item
        // without leaving the row.
        this.dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
      }

      private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
      {
        // Exact type match, so keys raised by an editor inside a cell are ignored; focusing the
        // cell first makes BeginEdit act on that cell.
        if (e.OriginalSource.GetType() == typeof(DataGridCell))
        {
          (e.OriginalSource as DataGridCell).Focus();
          this.dataGrid.BeginEdit(e);
        }
      }

      private void AutoCompleteTextBox_KeyDown(object sender, KeyEventArgs e)
      {
        // Swallow the Enter key inside the auto-complete box
        if (e.Key == Key.Return)
        {
          e.Handled = true;
        }
      }
    }
}
