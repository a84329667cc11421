/*
 * Link search view model for purchase orders. Its collection view is PurchaseOrderListV and its
 * edit view is PurchaseOrderEditV, while the new-item and item views return null. Unlike the
 * product search, it sets no string view names.
 */
using System;
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Grassland.Declarative;

namespace GarbeZo.Applications
{
    public class PurchaseOrderLinkSearchVM : LinkSearchEntityVM<PurchaseOrder>
    {
        public override Type ItemNewView
        {
            get
            {
                return null;
            }
        }
        public override Type ItemView
        {
            get
            {
                return null;
            }
        }
        public override Type CollectionView
        {
            get
            {
                return typeof(PurchaseOrderListV);
            }
        }
        public override Type ItemEditView
        {
            get
            {
                return typeof(PurchaseOrderEditV);
            }
        }
    }
}
