/*
 * A filterable collection view model for email templates. It registers text filters on a
 * template's name, subject and content, and uses one edit view for both editing and creating
 * items.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    public class EmailTemplatesVM : GrasslandCollectionVM<EmailTemplate>
    {
        public EmailTemplatesVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Each entry pairs a predicate over a template and the entered text with the label of
            // the field it checks. All three call TextFilter with true as the third argument.
            FilterActions = new List<Tuple<Func<EmailTemplate, string, bool>, string>>
            {
                new Tuple<Func<EmailTemplate, string, bool>, string>((x,y)=>Grassland.Infrastructure.FilterHelper.TextFilter(x.Name, y, true), "Name"),
                new Tuple<Func<EmailTemplate, string, bool>, string>((x,y)=>Grassland.Infrastructure.FilterHelper.TextFilter(x.Subject, y, true), "Subject"),
                new Tuple<Func<EmailTemplate, string, bool>, string>((x,y)=>Grassland.Infrastructure.FilterHelper.TextFilter(x.Content, y, true), "Content")
            };
        }

        public override Type ItemEditView => typeof(EmailTemplateEditV);

        /// <summary>
        /// Both this property and ItemEditView return EmailTemplateEditV, so new and existing
        /// templates use the same form.
        /// </summary>
        public override Type ItemNewView => typeof(EmailTemplateEditV);
    }
}
