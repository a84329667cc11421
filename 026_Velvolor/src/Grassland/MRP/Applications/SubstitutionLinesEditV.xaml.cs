/*
 * Makes grid editing keyboard-driven. A key pressed on a cell focuses that cell and starts
 * editing, and moving to another cell commits the row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for SubstitutionLinesEditV.xaml
    /// </summary>
    public partial class SubstitutionLinesEditV : UserControl
    {
        public SubstitutionLinesEditV()
        {
            InitializeComponent();
            dataGrid.CurrentCellChanged += dataGrid_CurrentCellChanged;
            dataGrid.PreviewKeyDown += dataGrid_PreviewKeyDown;
        }

        void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The exact type match means this branch runs only when the cell itself has focus.
            // Once a cell is editing, keys come from its editor and pass through untouched.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                ((DataGridCell)e.OriginalSource).Focus();
                dataGrid.BeginEdit(e);
            }
        }

        void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {

            // Passing true ends edit mode as well, so each move of the current cell pushes the
            // row's edits to its bound item.
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
