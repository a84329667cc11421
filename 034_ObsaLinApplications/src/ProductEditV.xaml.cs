/*
 * Product edit view. It binds ProductEditVM and, when the category field gets focus, asks the
 * injected navigation service to open the category list in Edit mode.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for ProductEditV.xaml
    /// </summary>
    public partial class ProductEditV : UserControl
    {
        /// <summary>
        /// Unity sets this property after construction. It is not yet set inside the constructor.
        /// </summary>
        [Dependency]
        public Grassland.Infrastructure.Navigation.GrasslandNavigationService NavigationService
        {
            get;
            set;
        }
        public ProductEditV(ProductEditVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void ProductCategoryFocus(object sender, RoutedEventArgs e)
        {
            NavigationService.RequestNavigateData(typeof(ProductCategoriesV), Grassland.Infrastructure.DisplayMode.Edit);
        }
    }
}
