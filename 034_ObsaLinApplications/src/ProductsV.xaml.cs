/*
 * Product list view whose data context is the ProductsVM passed to its constructor.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for ProductsV.xaml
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
