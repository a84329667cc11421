/*
 * Declares an empty ActionV subclass whose RibbonContextual attribute ties it to the
 * BillOfMaterial domain type.
 */
namespace Grassland.MRP.Applications
{
    using System.Windows;
    using System.Windows.Controls;

    using Grassland.Applications;
    using Grassland.Enterprise.Domain;
    using Grassland.Infrastructure;
    using Grassland.Declarative;

    [RibbonContextual(Domain =typeof(BillOfMaterial))]
    public class BOMActionV : ActionV
    {
        public BOMActionV()
        {
        }
    }
}
