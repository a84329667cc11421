/*
 * Code-behind that initializes the stock list view and sets the given view model as its data
 * context.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for StocksAsyncV.xaml
    /// </summary>
    public partial class StocksAsyncV : UserControl
    {
        public StocksAsyncV(StocksAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
