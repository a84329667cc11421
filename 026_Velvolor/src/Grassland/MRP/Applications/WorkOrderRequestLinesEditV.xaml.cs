/*
 * Code-behind for the line grid. A key pressed on a cell focuses that cell and starts editing it,
 * so typing goes straight into the cell. Moving to another cell commits the whole row edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    public partial class WorkOrderRequestLinesEditV : UserControl
    {
        public WorkOrderRequestLinesEditV()
        {
            InitializeComponent();
            dataGrid.CurrentCellChanged += new EventHandler<EventArgs>(dataGrid_CurrentCellChanged);
            dataGrid.PreviewKeyDown += new KeyEventHandler(dataGrid_PreviewKeyDown);
        }
        private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // This is an exact type match, so it applies only when the key comes from the cell
            // itself and not from an editor inside it.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                var cell = (e.OriginalSource as DataGridCell);
                cell.Focus();
                dataGrid.BeginEdit(e);
            }
        }

        void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
