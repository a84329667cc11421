/*
 * Hosts the stock take screen and binds it to the StockTakeVM it is given.
 */
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for StockTakeV.xaml
    /// </summary>
    public partial class StockTakeV : UserControl
    {
        public StockTakeV(StockTakeVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;

        }
    }
}
