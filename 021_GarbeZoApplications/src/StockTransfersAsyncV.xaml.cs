/*
 * Code-behind that initializes the stock transfers list view and sets the given view model as its
 * data context.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for StockTransfersAsyncV.xaml
    /// </summary>
    public partial class StockTransfersAsyncV : UserControl
    {
        public StockTransfersAsyncV(StockTransfersAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
