using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Purchase order form: header, lines and footer, one under the other.
    /// </summary>
    public class PurchaseOrderEditV : UserControl
    {
        public PurchaseOrderEditV(PurchaseOrderEditVM vm)
        {
            DataContext = vm;
            var panel = new StackPanel();
            panel.Children.Add(new PurchaseOrderHeaderEditV());
            panel.Children.Add(new PurchaseOrderLinesEditV { DataContext = vm.PurchaseOrderLines });
            panel.Children.Add(new PurchaseOrderFooterEditV());
            Content = new ScrollViewer { Content = panel };
        }
    }
}
