/*
 * Side-bar menu item view, marked by SideBar for the WorkOrder domain, adding nothing to
 * MenuItemV.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Controls;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [SideBar(Domain = typeof(Enterprise.Domain.WorkOrder))]
    public class WorkOrderMenuV : MenuItemV
    {
        public WorkOrderMenuV()
        {
        }
    }
}
