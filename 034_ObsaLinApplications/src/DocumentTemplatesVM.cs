/*
 * Lists document templates, narrowed to the one document type passed in navigation, and announces
 * deletions through the event service.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections;
using Grassland.Domain;
using Grassland.Infrastructure.Event;
using Grassland.Services;

namespace ObsaLin.Applications
{
    public class DocumentTemplatesVM : GrasslandCollectionVM<DocumentTemplate>
    {
        public DocumentTemplatesVM(IEventAggregator eventService)
            : base(eventService)
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext == null)
                return;

            // A missing or empty documentType leaves the previous query and list untouched. Single
            // quotes are doubled before the value goes into the filter, so a'b becomes
            // it.DocumentType = 'a''b'.
            string documentType = navigationContext.Parameters["documentType"];
            if (!string.IsNullOrEmpty(documentType))
            {
                base.query = string.Format("it.DocumentType = '{0}'", documentType.Replace("'", "''"));
                this.Refresh();
            }
        }


        protected override void Delete(IList items)
        {
            base.Delete(items);

            // Published after the base delete; the event's template carries the current query
            // string in DocumentType.
            EventService.GetEvent<ItemDeletedEvent<DocumentTemplate>>().Publish(new DocumentTemplate() { DocumentType = this.query });
        }
    }
}
