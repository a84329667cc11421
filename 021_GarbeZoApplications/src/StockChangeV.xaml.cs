/*
 * Code-behind for the stock adjustment form. It sets the injected view model as its data context
 * and opens the product list in a window whenever the product field gains focus.
 */
using System.Windows;
using System.Windows.Controls;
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
using Grassland.Enterprise.Domain;
using GarbeZo.Services;
using Grassland.Domain;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace GarbeZo.Applications
{
    /// <summary>
    /// StockChangeV.xaml 的交互逻辑
    /// </summary>
    public partial class StockChangeV : UserControl
    {
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        public StockChangeV(StockChangeVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void ProductGotFocus(object sender, RoutedEventArgs e)
        {
            // Unlike the stock-in form, this asks for the view by its string name rather than by
            // its type; the chosen product reaches the view model through its event subscription.
            NavigationService.RequestNavigateData("ProductsV", DisplayMode.Window, null);
        }

    }
}
