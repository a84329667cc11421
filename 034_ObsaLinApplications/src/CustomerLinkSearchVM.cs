/*
 * Maps the customer link search to its views. CustomerEditV serves both for creating and for
 * editing a customer, and CustomerListV shows the collection.
 */
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using System;

namespace ObsaLin.Applications
{
    public class CustomerLinkSearchVM : LinkSearchEntityVM<Customer>
    {
        public override Type ItemNewView
        {
            get { return typeof(CustomerEditV); }
        }


        /// <summary>
        /// No read-only view is given for a single customer, so this returns null.
        /// </summary>
        public override Type ItemView
        {
            get { return null; }
        }


        public override Type CollectionView
        {
            get { return typeof(CustomerListV); }
        }

        public override Type ItemEditView
        {
            get { return typeof(CustomerEditV); }
        }
    }
}
