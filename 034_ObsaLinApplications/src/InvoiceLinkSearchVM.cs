/*
 * Maps the invoice link search to its views: InvoiceNewV serves for both creating and editing an
 * invoice, InvoiceV shows a single invoice, and InvoicesListV shows the collection.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using System;

namespace ObsaLin.Applications
{
    public class InvoiceLinkSearchVM : LinkSearchEntityVM<Invoice>
    {

        public override Type ItemNewView
        {
            get { return typeof(InvoiceNewV); }
        }


        public override Type ItemView
        {
            get { return typeof(InvoiceV); }
        }


        public override Type CollectionView
        {
            get { return typeof(InvoicesListV); }
        }

        public override Type ItemEditView
        {
            get { return typeof(InvoiceNewV); }
        }
    }
}
