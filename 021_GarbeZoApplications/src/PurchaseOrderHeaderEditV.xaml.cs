/*
 * Code-behind for a header edit control whose only logic limits the Enter key in a text box: once
 * the box shows more than three lines, Enter is swallowed.
 */
using GarbeZo.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    /// <summary>
    /// PurchaseOrderHeaderEditV.xaml 의 상호 작용 논리
    /// </summary>
    public partial class PurchaseOrderHeaderEditV : UserControl
    {
        public PurchaseOrderHeaderEditV()
        {
            InitializeComponent();
        }
        
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && ((sender as TextBox).LineCount > 3))
            {
                e.Handled = true;
            }
        }
    }
}
