/*
 * Code-behind for a user control whose text box handler stops Enter from adding lines once the box
 * is long.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ObsaLin.Applications {
	/// <summary>
	/// CreditNoteHeaderEditV.xaml 的交互逻辑
	/// </summary>
	public partial class CreditNoteHeaderEditV : UserControl {
		public CreditNoteHeaderEditV() {
			this.InitializeComponent();
		}
		private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e) {
			// Enter is swallowed only once the box already shows four or more lines.
			if (e.Key == Key.Return && (sender as TextBox).LineCount > 3) {
				e.Handled = true;
			}
		}
	}
}
