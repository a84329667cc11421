/*
 * Code-behind that only loads the purchase order header's XAML layout.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class PurchaseOrderHeaderV : UserControl
    {
        public PurchaseOrderHeaderV()
        {
            InitializeComponent();
        }
    }
}
