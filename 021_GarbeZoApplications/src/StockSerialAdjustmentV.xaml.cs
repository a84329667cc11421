/*
 * Code-behind that builds the stock serial adjustment view from XAML and binds the injected view
 * model as its data context.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;

namespace GarbeZo.Applications
{
    /// <summary>
    /// StockSerialAdjustmentV.xaml 的交互逻辑
    /// </summary>
    public partial class StockSerialAdjustmentV : UserControl
    {
        public StockSerialAdjustmentV(StockSerialAdjustmentVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
