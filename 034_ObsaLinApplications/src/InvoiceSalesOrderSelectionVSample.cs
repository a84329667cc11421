/*
 * Exposes a sample AddedSalesOrders list holding one anonymous object whose DocumentNumber is
 * "Test".
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Foundation;
using System.ComponentModel.DataAnnotations;
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Grassland.Enterprise.Common;


namespace ObsaLin.Applications
{
    public class InvoiceSalesOrderSelectionVSample
    {
        #region Added Sales Order

        public System.Collections.Generic.List<Object> AddedSalesOrders
        {
            get
            {

                // A new list is built on every read, so changes made to a returned list are not
                // seen by later reads.
                List<Object> addedOrders = new List<Object>();

                addedOrders.Add(new { DocumentNumber = "Test" });

                return addedOrders;
            }
        }

        #endregion
    }
}
