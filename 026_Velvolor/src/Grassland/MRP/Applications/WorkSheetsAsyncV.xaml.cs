/*
 * Code-behind of the work sheet list view, which takes its view model by constructor and binds to
 * it.
 */
namespace Grassland.MRP.Applications
{
    using System.Windows;
    using System.Windows.Controls;
    using Grassland.Applications;
    using Grassland.Infrastructure;
    using Microsoft.Practices.Prism.Regions;
    using System.Windows.Interactivity;
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Prism;
    using Grassland.Foundation;

    /// <summary>
    /// Interaction logic for WorkSheetsAsyncV.xaml
    /// </summary>
    public partial class WorkSheetsAsyncV : AsyncCollectionVBase
    {
        public WorkSheetsAsyncV(WorkSheetsAsyncVM vm)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bindings declared in the markup resolve
            // against the view model.
            this.DataContext = vm;
        }
    }
}
