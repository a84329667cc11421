using System;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class SalesProtectionEditV : UserControl
    {
        public SalesProtectionEditV(CreditNoteEditVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;

            //since we can only set total when the cell focus change,saving invoice immediately after changing value on datagrid cell will make total not to be updated
            this.creditNoteLinesV.dataGrid.CurrentCellChanged+=dataGrid_CurrentCellChanged;
        }

        private void dataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            (this.DataContext as CreditNoteEditVM).CreditNoteLines.UpdateTotal();
        }

        /// <summary>
        /// The event is handled here so the wheel scrolls the outer viewer by the wheel delta
        /// instead of being taken by inner controls.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            ScrollViewer scroll = (ScrollViewer)sender;
            scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
