/*
 * Code-behind that initializes the stock-on-orders view and binds it to the supplied view model.
 */
namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for StockOnOrdersV.xaml
    /// </summary>
    public partial class StockOnOrdersV
    {
        public StockOnOrdersV(StockOnOrdersVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
