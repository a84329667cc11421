/*
 * Hosts the work order list that the side bar's Archive entry opens. The view model arrives
 * through the constructor and becomes the DataContext once InitializeComponent has loaded the
 * markup.
 */
namespace Grassland.MRP.Applications
{
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Practices.Prism;
    using Grassland.Infrastructure;
    using Grassland.Applications;
    using Microsoft.Practices.Prism.Regions;
    using System.Windows.Interactivity;
    using Grassland.Business;
    using Grassland.Foundation;

    /// <summary>
    /// Interaction logic for WorkOrderAsyncV.xaml
    /// </summary>
    public partial class WorkOrderAsyncV : AsyncCollectionVBase
    {
        public WorkOrderAsyncV(WorkOrdersAsyncVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
