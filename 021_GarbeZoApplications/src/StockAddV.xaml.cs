/*
 * Code-behind for the stock-in form. It sets the injected view model as its data context. When the
 * product field gains focus, it asks the navigation service to open the product list in a window.
 * The chosen product reaches the view model through the view model's own event subscription, not
 * through this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Interaction;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using GarbeZo.Services;
using Grassland.Domain;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace GarbeZo.Applications
{
    /// <summary>
    /// StockAddV.xaml 的交互逻辑
    /// </summary>
    public partial class StockAddV : UserControl
    {

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        public StockAddV(StockAddVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void ProductGotFocus(object sender, RoutedEventArgs e)
        {
            // Every focus on the product field opens the list again. The view is requested by its
            // type, with no data attached.
            NavigationService.RequestNavigateData(typeof(ProductsV), DisplayMode.Window, null);
        }
    }
}
