/*
 * Code-behind for the products control: builds the markup, then makes the injected ProductsVM its
 * data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// ProductsV.xaml 的交互逻辑
    /// </summary>
    public partial class ProductsV : UserControl
    {
        public ProductsV(ProductsVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
