/*
 * Code-behind for a WPF user control whose constructor loads its XAML and whose key handler stops
 * Return from adding lines to a text box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    /// <summary>
    /// InvoiceEditHeaderV.xaml 的交互逻辑
    /// </summary>
    public partial class InvoiceEditHeaderV : UserControl
    {
        public InvoiceEditHeaderV()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Preview runs before the text box inserts the newline, so marking it handled blocks
        /// Return once four or more lines show.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 文本超过三行时屏蔽回车
            if (e.Key == Key.Return && (sender as TextBox).LineCount > 3)
            {
                e.Handled = true;
            }
        }
    }
}
