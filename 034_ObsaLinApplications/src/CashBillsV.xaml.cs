/*
 * Hosts its XAML view and sets the injected CashBillsVM as its data context.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CashBillsV.xaml
    /// </summary>
    public partial class CashBillsV : UserControl
    {
        public CashBillsV(CashBillsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
