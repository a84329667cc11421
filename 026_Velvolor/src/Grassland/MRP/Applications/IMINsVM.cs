/*
 * Backs the list of indirect material issue notes, limited by its query to notes neither processed
 * nor cancelled and filterable by document ID. Selecting a note opens its contextual ribbon tab by
 * Id, leaving the list removes that tab, and IMINV is the detail view.
 */
using System;
using System.Collections.Generic;
using Grassland.Domain;
using Grassland.Foundation;
using ObsaLin.Common;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.MRP.Common;

namespace Grassland.MRP.Applications
{
    public class IMINsVM : GrasslandCollectionVM<IndirectMaterialIssueNote>
    {
        public IMINsVM(IEventAggregator eventService)
            : base(eventService)
        {
            this.query = DocumentStatusQuery.GenerateNot(IndirectMaterialIssueNoteStatus.Processed, IndirectMaterialIssueNoteStatus.Cancelled);

            // Each entry pairs a predicate over a note and the typed text with the label shown for
            // that filter.
            FilterActions = new List<Tuple<Func<IndirectMaterialIssueNote, string, bool>, string>>()
            {
                new Tuple<Func<IndirectMaterialIssueNote, string, bool>, string> ((x,y) => FilterHelper.TextFilter(x.DocumentId, y, true), "Document ID"),
            };
        }

        /// <summary>
        /// A null selection leaves any open contextual tab in place; a note with Id 7 requests
        /// IMINTabV with query id=7.
        /// </summary>
        protected override void SelectItem(IndirectMaterialIssueNote item)
        {
            base.SelectItem(item);

            if (item != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(IMINTabV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removes the tab opened by SelectItem so it does not outlive the list view.
            NavigationService.RemoveContextualMenu(typeof(IMINTabV));
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(IMINV);
            }
        }
    }
}
