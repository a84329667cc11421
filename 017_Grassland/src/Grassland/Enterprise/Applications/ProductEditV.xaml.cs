/*
 * Hosts the product edit form: the constructor sets the given ProductEditVM as data context, and a
 * category handler asks the injected navigation service to open the product categories view.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure.Event;
using Grassland.Applications;
using Grassland.Infrastructure.Navigation;
using Grassland.Infrastructure;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for ProductEditV.xaml
    /// </summary>
    public partial class ProductEditV : UserControl
    {
        /// <summary>
        /// Set by Unity property injection after construction, so it is not yet available inside
        /// the constructor.
        /// </summary>
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        public ProductEditV(ProductEditVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }

        private void ProductCategoryFocus(object sender, RoutedEventArgs e)
        {
            NavigationService.RequestNavigateData(typeof(ProductCategoriesV), DisplayMode.Window);
        }
    }
}
