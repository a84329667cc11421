/*
 * Collection view model for payment terms that uses PaymentTermEditV for both editing and
 * creating, and offers two text filters, one on Name and one on Description.
 */
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.POSDevice;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace ObsaLin.Applications
{
    public class PaymentTermsVM : GrasslandCollectionVM<PaymentTerm>
    {
        public PaymentTermsVM(IEventAggregator eventService)
            : base(eventService)
        {

            // Each tuple pairs a predicate over a term and the entered text with the label shown
            // for that filter; both predicates call FilterHelper.TextFilter with true as the third
            // argument.
            FilterActions = new List<Tuple<Func<PaymentTerm, string, bool>, string>>
            {
                new Tuple<Func<PaymentTerm, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.Name, y, true), "Name"),
                new Tuple<Func<PaymentTerm, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.Description, y, true), "Description")
            };
         }

        public override Type ItemEditView
        {
            get { return typeof(PaymentTermEditV); }
        }

        public override Type ItemNewView
        {
            get { return typeof(PaymentTermEditV); }
        }

    }
}
