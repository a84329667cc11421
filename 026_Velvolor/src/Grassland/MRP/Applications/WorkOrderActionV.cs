/*
 * Declares an empty view for work order actions, linked by its RibbonContextual attribute to the
 * WorkOrder domain type, adding no members to ActionV.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using System.Windows;
using System.Windows.Controls;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [RibbonContextual(Domain = typeof(Grassland.Enterprise.Domain.WorkOrder))]
    public class WorkOrderActionV : Grassland.Applications.ActionV
    {
        public WorkOrderActionV()
        {
        }
    }
}
