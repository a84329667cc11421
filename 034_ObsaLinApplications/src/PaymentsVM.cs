/*
 * View model for the in-memory receipt list. It filters by customer name or document ID, and uses
 * PaymentEditV both to edit receipts and to create them.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using Grassland.Domain;

namespace ObsaLin.Applications
{
    public class PaymentsVM : GrasslandCollectionVM<Receipt>
    {
        public PaymentsVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Each tuple pairs a test, which takes a receipt and the typed text, with the label
            // shown for it. The customer filter reads CustomerName, and the other reads
            // Document.DocumentId.
            FilterActions = new List<Tuple<Func<Receipt, string, bool>, string>> {
                 new Tuple<Func<Receipt,string,bool>,string>((x,y)=>FilterHelper.TextFilter(x.CustomerName,y,true),"Customer")
                , new Tuple<Func<Receipt,string,bool>,string>((x,y)=>FilterHelper.TextFilter(x.Document.DocumentId ,y,true),"Document ID")};
        }

        public override Type ItemEditView
        {
            get
            {
                return typeof(PaymentEditV);
            }
        }
        public override Type ItemNewView
        {
            get
            {
                return typeof(PaymentEditV);
            }
        }
    }
}
