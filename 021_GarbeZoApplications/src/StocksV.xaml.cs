/*
 * Code-behind for the stock list view. It builds its XAML content and sets the injected StocksVM
 * as its data context, so all behaviour comes through bindings to that view model.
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
    /// StocksV.xaml 的交互逻辑
    /// </summary>
    public partial class StocksV : UserControl
    {
        public StocksV(StocksVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
