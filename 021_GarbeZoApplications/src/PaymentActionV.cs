/*
 * Declares PaymentActionV, an empty ActionV tagged with a "Payment" ribbon contextual attribute
 * and color.
 */
using Grassland.Applications;
using Grassland.Declarative;
using System.Windows.Controls;
using Grassland.Infrastructure;


namespace GarbeZo.Applications
{
    [RibbonContextual("Payment", "#FF00FF7F")]
    public class PaymentActionV : ActionV
    {
      
    }
}
