namespace Velvolor.MRP.Applications
{
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Practices.Prism;
    using Velvolor.Infrastructure;
    using Velvolor.Applications;
    using Microsoft.Practices.Prism.Regions;
    using Velvolor.Applications.Interactivity;
    using System.Windows.Interactivity;
    using Velvolor.Business;
    using Velvolor.Foundation;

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
