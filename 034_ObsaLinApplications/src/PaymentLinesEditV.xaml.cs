/*
 * Code-behind for the payment lines grid: it commits edits and recalculates the total as the
 * current cell moves, and sends autocomplete text to the view model's query.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObsaLin.Applications
{

    /// <summary>
    /// PaymentLinesEditV.xaml 的交互逻辑
    /// </summary>
    public partial class PaymentLinesEditV : UserControl
    {
        public PaymentLinesEditV()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Commits the pending row edit and leaves edit mode before UpdateTotal, so the total reads
        /// the edited values.
        /// </summary>
        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            (this.DataContext as PaymentLinesVM).UpdateTotal();
        }

        /// <summary>
        /// A key pressed on a cell itself focuses that cell and starts editing, so typing goes
        /// straight into it.
        /// </summary>
        private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                (e.OriginalSource as DataGridCell).Focus();
                dataGrid.BeginEdit(e);
            }
        }

        /// <summary>
        /// Each text change runs a new query.
        /// </summary>
        private void AutoCompleteTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (dataGrid.DataContext as PaymentLinesVM).Query((sender as TextBox).Text);
        }

        /// <summary>
        /// Marking Return handled stops it bubbling on to the grid's own key handling.
        /// </summary>
        private void AutoCompleteTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) e.Handled = true;
        }
    }
}
