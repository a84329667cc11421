/*
 * Declares an ActionV subclass tagged RibbonContextual for the WorkSheet domain; it adds no
 * behaviour of its own.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [RibbonContextual(Domain = typeof(WorkSheet))]
    public class WorkSheetActionV : ActionV
    {
        public WorkSheetActionV()
        {
        }
    }
}
