/*
 * Code-behind for the purchase order view. The view model arrives through the constructor and
 * becomes the DataContext, and the mouse wheel on a ScrollViewer is handled here.
 */
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    /// <summary>
    /// PurchaseOrderV.xaml 的交互逻辑
    /// </summary>
    public partial class PurchaseOrderV : UserControl
    {
        public PurchaseOrderV(PurchaseOrderVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
        
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollControl = (ScrollViewer)sender;
            // Delta is positive when the wheel turns away from the user. Subtracting it moves the
            // content up, so a Delta of 120 lowers the offset by 120. Setting Handled stops the
            // bubbling wheel event from reaching controls inside.
            scrollControl.ScrollToVerticalOffset(scrollControl.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }

}
