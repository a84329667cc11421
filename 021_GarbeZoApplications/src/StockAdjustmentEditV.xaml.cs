/*
 * Code-behind for the stock adjustment editor: it takes a StockAdjustmentEditVM and binds the view
 * to it.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;

namespace GarbeZo.Applications
{
    /// <summary>
    /// StockAdjustmentEditV.xaml 的交互逻辑
    /// </summary>
    public partial class StockAdjustmentEditV : UserControl
    {
        public StockAdjustmentEditV(StockAdjustmentEditVM vm)
        {
            InitializeComponent();

            // The view model is passed in by the caller, and every binding in the view reads from
            // it.
            this.DataContext = vm;
        }
    }
}
