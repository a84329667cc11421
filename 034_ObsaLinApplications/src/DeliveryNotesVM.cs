/*
 * Lists delivery notes and supplies three client-side filters, each a predicate paired with its
 * label, matching on serial number, invoice or customer name.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    public class DeliveryNotesVM : GrasslandCollectionVM<DeliveryNote>
    {
        public DeliveryNotesVM(IEventAggregator eventService) : base(eventService)
        {
            FilterActions = new List<Tuple<Func<DeliveryNote, string, bool>, string>>()
            {
                new Tuple<Func<DeliveryNote, string, bool>, string>((x,y) => 
                {
                    // Empty text matches every note; otherwise the text is parsed as an integer,
                    // and a failed parse leaves z at 0, so "12" matches serial 12 while "abc"
                    // matches serial 0.
                    if (string.IsNullOrEmpty(y))
                        return true;

                    int z = 0;
                    int.TryParse(y, out z);
                    return x.Document.Serial == z;
                },"Delivery Note No"),
                new Tuple<Func<DeliveryNote, string, bool>, string>((x,y) => FilterHelper.TextFilter(x.INVID, y), "Invoice"),
                new Tuple<Func<DeliveryNote, string, bool>, string>((x,y) => FilterHelper.TextFilter(x.CustomerName, y), "Customer"),
            };
        }
    }
}
