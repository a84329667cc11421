/*
 * Paged list of material issue notes. The constructor sets the status query and the search
 * options. Selecting a note shows its contextual tab for that note's id, and leaving the list
 * removes the tab again.
 */
using System;
using System.Collections.Generic;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// The paged list behind MINsAsyncV: open material issue notes, as MINsVM lists them, with the
    /// note's contextual tab for the selected one.
    /// </summary>
    public class MINsAsyncVM : GrasslandAsyncCollectionVM<MaterialIssueNote>
    {
        public MINsAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            query = DocumentStatusQuery.GenerateNot(MaterialIssueNoteStatus.Canceled, MaterialIssueNoteStatus.Processed);
            // Each search option pairs a filter template, whose {0} takes the typed text, with the
            // label shown for it.
            this.QueryActions = new List<Tuple<string, string>>()
            {
                new Tuple<string, string>("it.Document.DocumentId LIKE '%{0}%'", "Document ID"),
                new Tuple<string, string>("it.WOID LIKE '%{0}%'", "Work Order ID")
            };
        }

        protected override void SelectItem(MaterialIssueNote item)
        {
            base.SelectItem(item);
            // A null selection still reaches the base but requests no tab.
            if (item != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(MINTabV), query);
            }
        }

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // The tab is removed on leaving so that the last selected note's tab does not stay on
            // the ribbon.
            NavigationService.RemoveContextualMenu(typeof(MINTabV));
        }

        public override Type ItemDetailView
        {
            get { return typeof(MINV); }
        }
    }
}
