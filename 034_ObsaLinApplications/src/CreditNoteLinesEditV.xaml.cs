/*
 * Code-behind for a user control whose data grid commits the row edit whenever the current cell
 * changes and begins editing on key presses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObsaLin.Applications {
	/// <summary>
	/// CreditNoteLinesEditV.xaml 的交互逻辑
	/// </summary>
	public partial class CreditNoteLinesEditV : UserControl {
		public CreditNoteLinesEditV() {
			InitializeComponent();
		}
		private void dataGrid_CurrentCellChanged(object sender, System.EventArgs e) {
			dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
		}
		private void dataGrid_PreviewKeyDown(object sender, KeyEventArgs e) {
			// Only keys whose source is exactly the cell itself start an edit.
			if (e.OriginalSource.GetType() == typeof(DataGridCell)) {
				(e.OriginalSource as DataGridCell).Focus();
				dataGrid.BeginEdit(e);
			}
		}
	}
}
