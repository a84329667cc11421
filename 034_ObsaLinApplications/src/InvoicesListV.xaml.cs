/*
 * Code-behind for a view derived from ListV, with its layout defined in XAML.
 */
using Grassland.Applications;

namespace ObsaLin.Applications
{
    /// <summary>
    /// InvoiceListV.xaml 的交互逻辑
    /// </summary>
    public partial class InvoicesListV : ListV
    {
        public InvoicesListV()
        {
            // Builds that XAML content.
            InitializeComponent();
        }
    }
}
