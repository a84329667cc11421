/*
 * Edit form for a product category, bound to a view model that adds nothing to
 * GrasslandEditVM<ProductCategory>.
 */
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for ProductCategoryEditV.xaml
    /// </summary>
    public partial class ProductCategoryEditV
    {
        public ProductCategoryEditV(ProductCategoryEditVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }

    public class ProductCategoryEditVM : GrasslandEditVM<ProductCategory>
    {
    }
}
