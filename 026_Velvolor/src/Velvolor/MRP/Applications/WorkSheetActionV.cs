using Velvolor.Applications;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;

namespace Velvolor.MRP.Applications
{
    /// <summary>
    /// Binds this action panel to the ribbon context of WorkSheet domain objects.
    /// </summary>
    [RibbonContextual(Domain = typeof(WorkSheet))]
    public class WorkSheetActionV : ActionV
    {
        public WorkSheetActionV()
        {
        }
    }
}
