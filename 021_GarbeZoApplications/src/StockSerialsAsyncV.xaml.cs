/*
 * Code-behind that initializes the stock serials list view and sets the given view model as its
 * data context.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for StockSerialsAsyncV.xaml
    /// </summary>
    public partial class StockSerialsAsyncV : UserControl
    {
        public StockSerialsAsyncV(StockSerialsAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
