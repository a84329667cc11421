/*
 * Code-behind for the invoice-lines grid: a key pressed on a cell focuses that cell and starts
 * editing, and each move of the current cell commits the pending row edit, then recomputes the
 * total.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for InvoiceLinesEditV.xaml
    /// </summary>
    public partial class InvoiceLinesEditV
    {
        public InvoiceLinesEditV()
        {
            InitializeComponent();
            dataGrid.CurrentCellChanged += dataGrid_CurrentCellChanged;
            dataGrid.PreviewKeyDown += dataGrid_PreviewKeyDown;

        }

        void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The exact type test means keys raised by an editor control inside a cell pass
            // through unchanged.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                (e.OriginalSource as DataGridCell).Focus();
                dataGrid.BeginEdit(e);
            }
        }

        /// <summary>
        /// DataContext must be an InvoiceLinesVM here, or the UpdateTotal call throws.
        /// </summary>
        void dataGrid_CurrentCellChanged(object sender, System.EventArgs e)
        {
            //apply the change. without this there would be conflict when deleting lines
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);

            (DataContext as InvoiceLinesVM).UpdateTotal();
        }
    }

}
