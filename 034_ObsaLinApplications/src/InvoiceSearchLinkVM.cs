/*
 * Sets the views for the invoice search link: a single invoice opens in InvoiceV and the
 * collection opens in InvoicesListV, while the new-item and edit view overrides return null.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using System;

namespace ObsaLin.Applications
{
    public class InvoiceSearchLinkVM : LinkSearchEntityVM<Invoice>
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
                return typeof(InvoiceV);
            }
        }

        public override Type CollectionView
        {
            get
            {
                return typeof(InvoicesListV);
            }
        }

        public override Type ItemEditView
        {
            get
            {
                return null;
            }
        }
    }
}
