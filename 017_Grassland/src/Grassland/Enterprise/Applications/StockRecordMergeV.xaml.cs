/*
 * Shows the stock record merge view, bound to the view model passed to its constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for StockRecordMergeV.xaml
    /// </summary>
    public partial class StockRecordMergeV : UserControl
    {
        public StockRecordMergeV(StockRecordMergeVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
