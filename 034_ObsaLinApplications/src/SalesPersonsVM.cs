/*
 * Lists salespersons through GrasslandCollectionVM. It routes new, edit and detail to the same
 * SalesPersonEditV form.
 */
using Grassland.Enterprise.Domain;
using System;
using Grassland.Applications;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public class SalesPersonsVM : GrasslandCollectionVM<SalesPerson>
    {

        public SalesPersonsVM(IEventAggregator eventService)
            : base(eventService)
        {
        }

        /// <summary>
        /// All three views return the same form, so viewing, editing and creating a salesperson
        /// share one screen.
        /// </summary>
        public override Type ItemEditView
        {
            get
            {
                return typeof(SalesPersonEditV);
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(SalesPersonEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(SalesPersonEditV);
            }
        }
    }
}
