/*
 * An ActionV subclass with an empty constructor; its only addition is the RibbonContextual
 * attribute with the caption Purchase Order and the colour SteelBlue.
 */
using Grassland.Declarative;
using Grassland.Applications;
using Grassland.Infrastructure;

namespace GarbeZo.Applications
{
    [RibbonContextual("Purchase Order","SteelBlue")]
    public class PurchaseOrderActionV: ActionV
    {
        public PurchaseOrderActionV()
        {
        }
    }
}
