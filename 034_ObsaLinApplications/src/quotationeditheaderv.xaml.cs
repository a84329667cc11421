/*
 * Code-behind for a WPF user control that limits how many lines Enter can add to a text box.
 */
namespace ObsaLin.Applications {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Grassland.Infrastructure;

    /// <summary>
    /// QuotationEditHeaderV.xaml 的交互逻辑
    /// </summary>
    public partial class QuotationEditHeaderV : UserControl {
        public QuotationEditHeaderV() {
            InitializeComponent();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e) {
            // Marking Return handled during preview stops the newline: at 4 lines Enter is
            // swallowed, at 3 it still goes through.
            if (e.Key == Key.Return && (sender as TextBox).LineCount > 3) {
                e.Handled = true;
            }
        }
    }
}
