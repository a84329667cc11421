/*
 * Code-behind that binds an injected PurchaseOrdersVM as the DataContext of this control.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class PurchaseOrdersV : UserControl
    {
        public PurchaseOrdersV(PurchaseOrdersVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
