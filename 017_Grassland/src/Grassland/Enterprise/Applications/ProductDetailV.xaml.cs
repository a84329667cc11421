/*
 * Code-behind of a WPF user control, whose constructor only loads the visual tree declared in
 * XAML.
 */
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// ProductDetailV.xaml 的交互逻辑
    /// </summary>
    public partial class ProductDetailV : UserControl
    {
        public ProductDetailV()
        {
            // Without this call, the control shows none of its XAML content.
            InitializeComponent();
        }
    }
}
