/*
 * Lists material issue notes that are neither Canceled nor Processed, loads each with its
 * WorkOrder, and offers three text filters. Selecting a note opens the MINTabV contextual tab for
 * its id, and navigating away removes that tab again. MINV is the detail view for an item.
 */
namespace Grassland.MRP.Applications
{
    using Grassland.Applications;
    using ObsaLin.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Infrastructure;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using System;
    using System.Collections.Generic;

    public class MINsVM : GrasslandCollectionVM<MaterialIssueNote>
    {
        public MINsVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Loading WorkOrder with each note matters because the Product Name filter reads
            // x.WorkOrder.ProductName.
            this.includes = new string[] { @"WorkOrder" };
            // Hides notes whose status is Canceled or Processed, so a note drops out of this list
            // once either is reached.
            this.query = DocumentStatusQuery.GenerateNot(MaterialIssueNoteStatus.Canceled, MaterialIssueNoteStatus.Processed);
            // Each entry pairs a predicate over a note and the typed text with the label shown for
            // that filter. The three entries match on DocumentId, WOID and the work order's
            // ProductName.
            this.FilterActions = new List<Tuple<Func<MaterialIssueNote, string, bool>, string>>
                                     {
                                         new Tuple<Func<MaterialIssueNote, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.DocumentId, y, true), "Document ID"), 
                                         new Tuple<Func<MaterialIssueNote, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.WOID, y, true), "Work Order ID"),
                                         new Tuple<Func<MaterialIssueNote, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.WorkOrder.ProductName, y, true), "Product Name")
                                     };
        }
        /// <summary>
        /// The base selection runs even for null. The contextual tab is requested only for a real
        /// item, with its id passed as "id".
        /// </summary>
        protected override void SelectItem(MaterialIssueNote item)
        {
            base.SelectItem(item);
            if (item != null)
            {
                var parameters = new UriQuery();
                parameters.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(MINTabV), parameters);
            }
        }

        /// <summary>
        /// Removes the contextual tab that SelectItem requested, so it does not stay open after
        /// this list is left.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            this.NavigationService.RemoveContextualMenu(typeof(MINTabV));
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(MINV);
            }
        }
    }
}
