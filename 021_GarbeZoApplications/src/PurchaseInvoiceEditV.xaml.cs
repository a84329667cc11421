/*
 * Code-behind for the purchase invoice edit view; it only initializes the XAML.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class PurchaseInvoiceEditV : UserControl
    {
        public PurchaseInvoiceEditV()
        {
            InitializeComponent();
        }
    }
}
