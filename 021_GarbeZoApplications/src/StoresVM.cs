/*
 * Configures the store list with no filters of its own and sends edit, detail and new requests all
 * to StoreEditV; all other behaviour is left to GrasslandCollectionVM.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using System;

namespace GarbeZo.Applications
{
    public class StoresVM : GrasslandCollectionVM<Grassland.Enterprise.Domain.Store>
    {
        #region Constructors

        public StoresVM(IEventAggregator eventService)
            : base(eventService)
        {
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Detail and new return this same view, so one screen serves all three actions.
        /// </summary>
        public override Type ItemEditView
        {
            get
            {
                return typeof(StoreEditV);
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(StoreEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(StoreEditV);
            }
        }
        #endregion
    }
}
