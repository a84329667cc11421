/*
 * Collection view model for stock states. It passes the event aggregator to its base class and
 * names the views to open for each item action. The same StockStateEditV type is returned for
 * editing, viewing details and creating, so one form serves all three.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Grassland.Foundation;
using GarbeZo.Services;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Regions;
using Grassland.Enterprise.Applications;
using GarbeZo.Common;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Microsoft.Practices.Prism.Interactivity;
using Grassland.Infrastructure.Interaction;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications;
using Grassland.Domain;

namespace GarbeZo.Applications
{
    public class StockStatesVM : GrasslandCollectionVM<StockState>
    {
        public StockStatesVM(IEventAggregator eventService)
            : base(eventService)
        {
        }

        public override Type ItemEditView
        {
            // Each of these three properties is read on its own, so pointing one at another view
            // changes only that action.
            get { return typeof(StockStateEditV); }
        }

        public override Type ItemDetailView
        {
            get { return typeof(StockStateEditV); }
        }

        public override Type ItemNewView
        {
            get { return typeof(StockStateEditV); }
        }

    }
}
