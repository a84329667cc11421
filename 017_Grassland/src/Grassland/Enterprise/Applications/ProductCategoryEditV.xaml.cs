/*
 * Hosts the product category edit form: the view model arrives through the constructor and becomes
 * the data context once the XAML has loaded.
 */
using Grassland.Foundation;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for ProductCategoryEditV.xaml
    /// </summary>
    public partial class ProductCategoryEditV : UserControl
    {

        public ProductCategoryEditV(ProductCategoryEditVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
