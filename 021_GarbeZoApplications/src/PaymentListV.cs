/*
 * Empty ListV subclass serving as the payment list view.
 */
using Grassland.Applications;
using Grassland.Declarative;

namespace GarbeZo.Applications
{
    public class PaymentListV : ListV
    {
    }
}
