/*
 * A ListV subclass with an empty constructor that adds no behaviour of its own.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Applications {
    public class PurchaseOrderListV : ListV {
        public PurchaseOrderListV() {
        }
    }
}
