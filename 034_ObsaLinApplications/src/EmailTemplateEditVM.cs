/*
 * View model for editing an email template, built on the generic edit base for EmailTemplate. It
 * adds two cached lookup lists for the form and gives a template with no document type a default
 * when navigated to.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ObsaLin.Applications
{
    public class EmailTemplateEditVM : GrasslandEditVM<EmailTemplate>
    {
        private List<Tuple<string, string>> documentList;
        private List<Tuple<string, string>> placeholders;

        public List<Tuple<string, string>> DocumentList
        {
            get
            {
                // Built on the first read and cached after that; each pair holds a spaced label
                // and a compact key, e.g. "Credit Note" and "CreditNote".
                return this.documentList ?? (this.documentList = new List<Tuple<string, string>>
                {
                    new Tuple<string, string>("Invoice", "Invoice"),
                    new Tuple<string, string>("Quotation", "Quotation"),
                    new Tuple<string, string>("Credit Note", "CreditNote"),
                    new Tuple<string, string>("Receipt", "Receipt")
                });
            }
        }

        public IEnumerable<Tuple<string, string>> Placeholders
        {
            get
            {
                // Reads the public static properties of EmailTemplatePlaceholder and keeps those
                // that return a string pair (token, sample value), caching copies as a list.
                return this.placeholders ?? (this.placeholders = typeof(EmailTemplatePlaceholder).GetProperties().Select(x => x.GetValue(null, null))
                    .OfType<Tuple<string, string>>().Select(x => new Tuple<string, string>(x.Item1, x.Item2)).ToList());
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Runs after the base handling; only a null or empty DocumentType is set to "Invoice",
            // so an existing value is kept.
            if (navigationContext != null && this.Model != null && string.IsNullOrEmpty(this.Model.DocumentType))
            {
                this.Model.DocumentType = "Invoice";
            }
        }
    }
}
