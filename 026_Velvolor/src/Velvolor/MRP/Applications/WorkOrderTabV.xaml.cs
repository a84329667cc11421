using Velvolor.Applications;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;



namespace Velvolor.MRP.Applications
{
    /// <summary>
    /// Attribute ties this ribbon tab to the WorkOrder domain as its context.
    /// </summary>
    [RibbonContextual(Domain = typeof(WorkOrder))]
    public class WorkOrderTabV : StandardTabV<WorkOrderTabVM>
    {
        public WorkOrderTabV(WorkOrderTabVM vm)
            : base(vm)
        {
        }
    }
}
