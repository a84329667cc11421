/*
 * Code-behind for the change-payment view; it builds the XAML content and binds it to the supplied
 * view model.
 */
using System.Windows.Controls;
namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SalesOrderChangePaymentV.xaml
    /// </summary>
    public partial class SalesOrderChangePaymentV : UserControl
    {
        public SalesOrderChangePaymentV(SalesOrderChangePaymentVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
