/*
 * Lines grid code-behind for bill-of-materials lines. A key pressed on a cell focuses that cell
 * and starts editing it. Moving to another cell commits the current row's edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Grassland.Infrastructure;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for BOMLinesEditV.xaml
    /// </summary>
    public partial class BOMLinesEditV : UserControl
    {
        public BOMLinesEditV()
        {
            InitializeComponent();

            dataGrid.CurrentCellChanged += new EventHandler<EventArgs>(dataGrid_CurrentCellChanged);
            dataGrid.PreviewKeyDown += new KeyEventHandler(dataGrid_PreviewKeyDown);
        }

        void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The exact-type check means keys whose source is an element inside the cell, such as
            // an editor, are left alone.
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                (e.OriginalSource as DataGridCell).Focus();
                dataGrid.BeginEdit(e);
            }
        }

        void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // The whole row is committed and editing mode is exited each time the current cell
            // changes.
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
