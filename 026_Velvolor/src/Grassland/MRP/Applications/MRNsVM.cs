/*
 * Lists material return notes whose status is neither Canceled nor Processed and offers three text
 * filters over them. The list loads each note together with its work order. Selecting a note asks
 * navigation for the MRNTabV contextual ribbon, keyed by the note's id. Leaving the view removes
 * that ribbon again. MRNV is given as the detail view for an item.
 */
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;

namespace Grassland.MRP.Applications
{
    public class MRNsVM : GrasslandCollectionVM<MaterialReturnNote>
    {
        public MRNsVM(IEventAggregator eventService) : base(eventService)
        {
            // The Product Name filter reads x.WorkOrder.ProductName, which relies on the WorkOrder
            // named in this include list.
            includes = new string[] { "WorkOrder" };
            // A note whose status is Canceled or Processed does not appear in this list.
            query = DocumentStatusQuery.GenerateNot(MaterialReturnNoteStatus.Canceled, MaterialReturnNoteStatus.Processed);
            // Each tuple pairs a predicate over (note, typed text) with the label shown for that
            // filter.
            this.FilterActions = new List<Tuple<Func<MaterialReturnNote, string, bool>, string>>()
        {
            Tuple.Create<Func<MaterialReturnNote, string, bool>, string>(
                (x, y) => FilterHelper.TextFilter(x.DocumentId, y, true), "Document ID"),
            Tuple.Create<Func<MaterialReturnNote, string, bool>, string>(
                (x, y) => FilterHelper.TextFilter(x.WOID, y, true), "Work Order ID"),
            Tuple.Create<Func<MaterialReturnNote, string, bool>, string>(
                (x, y) => FilterHelper.TextFilter(x.WorkOrder.ProductName, y, true), "Product Name"),
        };
        }

        protected override void SelectItem(MaterialReturnNote item)
        {
            base.SelectItem(item);
            // A null item means the selection was cleared; the base still runs, but no ribbon is
            // requested.
            if (item is not null)
            {
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(MRNTabV), query);
            }
        }

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // This removes the ribbon that SelectItem requested, so it does not stay on screen
            // after leaving the list.
            NavigationService.RemoveContextualMenu(typeof(MRNTabV));
        }

        public override Type ItemDetailView => typeof(MRNV);
    }
}
