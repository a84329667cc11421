/*
 * Code-behind for the retail sales list control; the RetailSalesAsyncVM passed to the constructor
 * becomes its DataContext after InitializeComponent.
 */
using Grassland.Applications;
using Grassland.Foundation;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Grassland.POSDevice;
using Microsoft.Practices.Prism.Regions;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for RetailSalesAsyncV.xaml
    /// </summary>
    public partial class RetailSalesAsyncV : UserControl
    {
        public RetailSalesAsyncV(RetailSalesAsyncVM vm)
        {
            InitializeComponent();

            // XAML bindings that have no explicit source resolve against this view model.
            this.DataContext = vm;
        }
    }
}
