/*
 * Declares an empty menu view whose SideBar attribute ties it to the WorkOrder domain. All of its
 * behaviour comes from MenuItemV.
 */
namespace Grassland.MRP.Applications
{
    using System.Windows;
    using System.Windows.Controls;
    using Grassland.Infrastructure;
    using Microsoft.Practices.Prism.Regions;
    using Grassland.Applications;
    using Grassland.Enterprise.Domain;
    using Microsoft.Practices.Prism;
    using Grassland.Business;
    using Grassland.Foundation;
    using Grassland.Declarative;

    [SideBar(Domain = typeof(WorkOrder))]
    public class WorkOrderBarV : MenuItemV
    {
        public WorkOrderBarV()
        {
            
        }
    }
}
