/*
 * WPF user control code-behind that adds nothing beyond loading its markup.
 */
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// ProductCommissionV.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCommissionV : UserControl
    {
        public ProductCommissionV()
        {
            // Builds the visual tree from the XAML.
            InitializeComponent();
        }
    }
}
