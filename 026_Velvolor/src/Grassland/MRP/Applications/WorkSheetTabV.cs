/*
 * Ribbon tab view tied to the WorkSheet domain type by its attribute; it takes its view model by
 * constructor injection and hands it to the base.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [RibbonContextual(Domain = typeof(WorkSheet))]
    public class WorkSheetTabV : StandardTabV<WorkSheetTabVM>
    {
        public WorkSheetTabV(WorkSheetTabVM vm) : base(vm) { }
    }
}
