namespace Velvolor.MRP.Applications
{
    using System.Windows;
    using System.Windows.Controls;
    using Velvolor.Applications;
    using Velvolor.Infrastructure;
    using Microsoft.Practices.Prism.Regions;
    using System.Windows.Interactivity;
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Prism;
    using Velvolor.Foundation;

    /// <summary>
    /// Interaction logic for WorkSheetsAsyncV.xaml
    /// </summary>
    public partial class WorkSheetsAsyncV : AsyncCollectionVBase
    {
        public WorkSheetsAsyncV(WorkSheetsAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
