/*
 * Shows the document templates in a list with file-name and updated-date columns, and limits the
 * list to one document type when navigation passes a `documentType` parameter. Deleting items here
 * publishes an `ItemDeletedEvent<DocumentTemplate>`, which `DocumentTemplateSelectorVM` listens
 * for so it can reload its own template list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Grassland.Domain;
using Grassland.Infrastructure;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure.Navigation;
using Grassland.Services;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;

namespace Grassland.Applications
{
    public class DocumentTemplateListVM : ListVM<DocumentTemplate>
    {
        public DocumentTemplateListVM()
            : base()
        {
            // A width of -1 is passed for the file-name column, and the date column uses the
            // default width.
            SetColumn<String>(x => x.Filename, width: -1);
            SetColumn<DateTime>(x => x.UpdatedDate);
        }

        string documentType;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // An empty or missing `documentType` keeps any earlier filter and does not trigger a
            // reload.
            if (navigationContext == null) { return; }
            string dt = navigationContext.Parameters["documentType"];
            if (!String.IsNullOrEmpty(dt))
            {
                this.documentType = dt;
                refresh(false);
            }
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            QueryModel result = base.processQuery(model);
            if (!String.IsNullOrEmpty(documentType))
            {
                // Single quotes are doubled before the type is put into the query text, so a type
                // of O'Neil becomes `it.DocumentType = 'O''Neil'`.
                model.Query = String.Format("it.DocumentType = '{0}'", documentType.Replace("'", "''"));
            }
            return result;
        }

        protected override void Delete(System.Collections.IList items)
        {
            base.Delete(items);
            // The published item is only a carrier for the document type; the subscriber compares
            // just that field.
            EventService.GetEvent<Infrastructure.Event.ItemDeletedEvent<DocumentTemplate>>().Publish(new DocumentTemplate { DocumentType = this.documentType });
        }
     }
}
