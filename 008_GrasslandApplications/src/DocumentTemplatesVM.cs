/*
 * Collection view model for DocumentTemplate entities that limits the inherited list to one
 * document type taken from navigation, and announces deletions through the event aggregator.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using Grassland.Domain;

namespace Grassland.Applications
{
    public class DocumentTemplatesVM : GrasslandCollectionVM<DocumentTemplate>
    {
        public DocumentTemplatesVM(IEventAggregator eventService)
            : base(eventService)
        { }
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext == null)
            {
                return;
            }
            var documentType = navigationContext.Parameters["documentType"];
            if (!string.IsNullOrEmpty(documentType))
            {
                // Builds the entity query text and doubles single quotes, so a value a'b becomes
                // 'a''b' inside the literal; Refresh then reloads with this query.
                this.query = string.Format("it.DocumentType = '{0}'", documentType.Replace("'", "''"));
                Refresh();
            }
        }
        protected override void Delete(System.Collections.IList items)
        {
            base.Delete(items);
            // After the base confirm-and-delete flow, publishes ItemDeletedEvent with a new
            // template whose DocumentType holds the current query string.
            this.EventService.GetEvent<Infrastructure.Event.ItemDeletedEvent<DocumentTemplate>>().Publish(new DocumentTemplate() { DocumentType = this.query });

        }
    }
}
