/*
 * Ribbon tab for WorkOrder context; the base class gets the injected WorkOrderTabVM, which
 * supplies the tab's actions.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Declarative;



namespace Grassland.MRP.Applications
{
    [RibbonContextual(Domain = typeof(WorkOrder))]
    public class WorkOrderTabV : StandardTabV<WorkOrderTabVM>
    {
        public WorkOrderTabV(WorkOrderTabVM vm)
            : base(vm)
        {
        }
    }
}
