/*
 * Code-behind that binds an injected PurchaseItemsVM as the DataContext of this control.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class PurchaseItemsV : UserControl
    {
        public PurchaseItemsV(PurchaseItemsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
