/*
 * Code-behind for the goods-received header editor: it caps how far Enter can grow a text box, and
 * passes the purchase order text to the link search's Find when that entry is selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    public partial class GoodsReceivedHeaderEditV : UserControl
    {
        public GoodsReceivedHeaderEditV()
        {
            InitializeComponent();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter is swallowed only once the box already holds more than three lines, so a
                // box with four lines takes no new line break.
                if ((sender as TextBox).LineCount > 3)
                {
                    e.Handled = true;
                }
            }
        }

        private void txtPurchaseOrder_Selected(object sender, RoutedEventArgs e)
        {
            (purchaseOrderLink.DataContext as Grassland.Applications.LinkSearchEntityVM).Find(txtPurchaseOrder.Text);
        }
    }
}
