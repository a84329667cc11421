/*
 * Code-behind that binds an injected PurchaseOrdersAsyncVM as the DataContext of this control.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class PurchaseOrdersAsyncV : UserControl
    {
        public PurchaseOrdersAsyncV(PurchaseOrdersAsyncVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
