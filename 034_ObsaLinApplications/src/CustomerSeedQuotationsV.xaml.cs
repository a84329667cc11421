/*
 * Code-behind that builds the customer seed quotations view and makes the supplied view model its
 * DataContext.
 */
using System.Windows;

namespace ObsaLin.Applications
{
    /// <summary>
    /// CustomerSeedQuotationsV.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerSeedQuotationsV
    {
        public CustomerSeedQuotationsV(CustomerSeedQuotationsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
