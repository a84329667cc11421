/*
 * WPF user control whose constructor only loads the layout declared in its XAML markup.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class PurchaseInvoicePaymentEditV : UserControl
    {
        public PurchaseInvoicePaymentEditV()
        {
            InitializeComponent();
        }
    }
}
