/*
 * Code-behind for a WPF user control whose content is defined entirely in XAML.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// InvoiceSalesOrderV.xaml 的交互逻辑
    /// </summary>
    public partial class InvoiceSalesOrderV : UserControl
    {
        public InvoiceSalesOrderV()
        {
            // Builds the XAML-defined content.
            InitializeComponent();
        }
    }
}
