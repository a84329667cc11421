/*
 * Code-behind that initializes the stock-on-requests view and binds it to the supplied view model.
 */
namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for StockOnRequestsV.xaml
    /// </summary>
    public partial class StockOnRequestsV
    {
        public StockOnRequestsV(StockOnRequestsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
