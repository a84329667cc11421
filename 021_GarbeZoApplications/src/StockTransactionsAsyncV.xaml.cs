/*
 * Binds the view to the StockTransactionsAsyncVM supplied by its constructor, after
 * InitializeComponent builds the XAML content.
 */
using Grassland.Services;
using System.Windows;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for StockTransactionsAsyncV.xaml
    /// </summary>
    public partial class StockTransactionsAsyncV : UserControl
    {
        public StockTransactionsAsyncV(StockTransactionsAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
