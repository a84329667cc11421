namespace Velvolor.MRP.Applications
{
    using System.Windows;
    using System.Windows.Controls;
    using Velvolor.Infrastructure;
    using Microsoft.Practices.Prism.Regions;
    using Velvolor.Applications;
    using Velvolor.Enterprise.Domain;
    using Microsoft.Practices.Prism;
    using Velvolor.Business;
    using Velvolor.Foundation;

    [SideBar(Domain = typeof(WorkOrder))]
    public class WorkOrderBarV : MenuItemV
    {
        public WorkOrderBarV()
        {
            
        }
    }
}
