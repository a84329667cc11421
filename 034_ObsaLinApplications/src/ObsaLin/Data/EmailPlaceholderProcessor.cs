/*
 * Fills email template tokens with values from a sales document by rewriting the template's
 * Subject and Content in place. A Process overload is picked by document type, or at runtime by
 * the object overload, and it passes each text to a matching helper. Each helper lists the tokens
 * by reflection over EmailTemplatePlaceholder, maps each property name to a field of the document
 * or to the company profile, and replaces every occurrence of the token with a regular expression.
 */
using ObsaLin.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ObsaLin.Data
{
    public class EmailPlaceholderProcessor
    {
        /// <summary>
        /// Injected by Unity; it must be set before any text reaches the CompanyName case.
        /// </summary>
        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfiles { get; set; }

        /// <summary>
        /// Subject is processed before Content, and both are overwritten, so this template object
        /// no longer holds its tokens afterwards.
        /// </summary>
        public void Process(EmailTemplate template, Invoice document)
        {
            template.Subject = ProcessInvoice(template.Subject, document);
            template.Content = ProcessInvoice(template.Content, document);
        }

        private string ProcessQuotation(string text, Quotation quotation)
        {
            // Pairs each token with its property name, e.g. ("@Total", "Total"); the name selects
            // the switch case below.
            var placeholders = typeof(EmailTemplatePlaceholder).GetProperties().Select(x =>
            {
                var @object = x.GetValue(null, null);
                // The cast expects every public static property to return a string pair.
                return new Tuple<string, string>((@object as Tuple<string, string>).Item1, x.Name);
            })
            .ToList();

            foreach (var placeholder in placeholders)
            {
                // Null or empty text skips all replacements and is returned unchanged.
                if (!string.IsNullOrEmpty(text))
                {
                    // A token whose property name matches no case keeps this empty value, so the
                    // token is removed from the text.
                    var replacement = string.Empty;
                    switch (placeholder.Item2)
                    {
                        case "CompanyName":
                            // First requires at least one company profile; the collection is
                            // queried once for each text processed.
                            replacement = this.CompanyProfiles.GetCollection().First().Name;
                            break;

                        case "CustomerName":
                            replacement = quotation.CustomerName;
                            break;

                        case "ContactPerson":
                            replacement = quotation.CustomerContactPerson;
                            break;

                        case "DocumentName":
                            replacement = quotation.DocumentId;
                            break;

                        case "DocumentDate":
                            // Uses the current culture's short date format, the same format the
                            // sample value uses.
                            replacement = quotation.Date.ToString("d");
                            break;

                        case "Total":
                            replacement = quotation.Currency.Total.ToString("c");
                            // In a regex replacement string, "$" starts a substitution, so it is
                            // doubled to stay literal: "$6,045.00" becomes "$$6,045.00", which is
                            // written out as "$6,045.00".
                            replacement = replacement.Replace("$", "$$");
                            break;
                    }
                    // The token is used as the pattern inside a group; "@" and letters have no
                    // special meaning, so the token matches literally and every occurrence is
                    // replaced. A null field, such as a missing contact person, becomes an empty
                    // string.
                    text = Regex.Replace(text, "(" + placeholder.Item1 + ")", replacement ?? string.Empty);
                }
            }

            return text;
        }

        /// <summary>
        /// Same steps as ProcessQuotation, with values taken from the invoice.
        /// </summary>
        private string ProcessInvoice(string text, Invoice invoice)
        {
            var placeholders = typeof(EmailTemplatePlaceholder).GetProperties().Select(x =>
            {
                var @object = x.GetValue(null, null);
                return new Tuple<string, string>((@object as Tuple<string, string>).Item1, x.Name);
            })
            .ToList();

            foreach (var placeholder in placeholders)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    var replacement = string.Empty;
                    switch (placeholder.Item2)
                    {
                        case "CompanyName":
                            replacement = this.CompanyProfiles.GetCollection().First().Name;
                            break;

                        case "CustomerName":
                            replacement = invoice.CustomerName;
                            break;

                        case "ContactPerson":
                            replacement = invoice.CustomerContactPerson;
                            break;

                        case "DocumentName":
                            replacement = invoice.DocumentId;
                            break;

                        case "DocumentDate":
                            replacement = invoice.Date.ToString("d");
                            break;

                        case "Total":
                            replacement = invoice.Currency.Total.ToString("c");
                            replacement = replacement.Replace("$", "$$");
                            break;
                    }
                    text = Regex.Replace(text, "(" + placeholder.Item1 + ")", replacement ?? string.Empty);
                }
            }

            return text;
        }

        /// <summary>
        /// Same steps as ProcessQuotation, with values taken from the credit note.
        /// </summary>
        private string ProcessCreditNote(string text, CreditNote creditNote)
        {
            var placeholders = typeof(EmailTemplatePlaceholder).GetProperties().Select(x =>
            {
                var @object = x.GetValue(null, null);
                return new Tuple<string, string>((@object as Tuple<string, string>).Item1, x.Name);
            })
            .ToList();

            foreach (var placeholder in placeholders)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    var replacement = string.Empty;
                    switch (placeholder.Item2)
                    {
                        case "CompanyName":
                            replacement = this.CompanyProfiles.GetCollection().First().Name;
                            break;

                        case "CustomerName":
                            replacement = creditNote.CustomerName;
                            break;

                        case "ContactPerson":
                            replacement = creditNote.CustomerContactPerson;
                            break;

                        case "DocumentName":
                            replacement = creditNote.DocumentId;
                            break;

                        case "DocumentDate":
                            replacement = creditNote.Date.ToString("d");
                            break;

                        case "Total":
                            replacement = creditNote.Currency.Total.ToString("c");
                            replacement = replacement.Replace("$", "$$");
                            break;
                    }
                    text = Regex.Replace(text, "(" + placeholder.Item1 + ")", replacement ?? string.Empty);
                }
            }

            return text;
        }

        /// <summary>
        /// Same steps as ProcessQuotation, with values taken from the receipt.
        /// </summary>
        private string ProcessReceipt(string text, Receipt receipt)
        {
            var placeholders = typeof(EmailTemplatePlaceholder).GetProperties().Select(x =>
            {
                var @object = x.GetValue(null, null);
                return new Tuple<string, string>((@object as Tuple<string, string>).Item1, x.Name);
            })
            .ToList();

            foreach (var placeholder in placeholders)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    var replacement = string.Empty;
                    switch (placeholder.Item2)
                    {
                        case "CompanyName":
                            replacement = this.CompanyProfiles.GetCollection().First().Name;
                            break;

                        case "CustomerName":
                            replacement = receipt.CustomerName;
                            break;

                        case "ContactPerson":
                            replacement = receipt.CustomerContactPerson;
                            break;

                        case "DocumentName":
                            replacement = receipt.DocumentId;
                            break;

                        case "DocumentDate":
                            replacement = receipt.Date.ToString("d");
                            break;

                        case "Total":
                            replacement = receipt.Currency.Total.ToString("c");
                            replacement = replacement.Replace("$", "$$");
                            break;
                    }
                    text = Regex.Replace(text, "(" + placeholder.Item1 + ")", replacement ?? string.Empty);
                }
            }

            return text;
        }

        /// <summary>
        /// Like the public invoice overload, Subject then Content is rewritten using quotation
        /// values.
        /// </summary>
        internal void Process(EmailTemplate template, Quotation document)
        {
            template.Subject = ProcessQuotation(template.Subject, document);
            template.Content = ProcessQuotation(template.Content, document);
        }

        internal void Process(EmailTemplate template, CreditNote document)
        {
            template.Subject = ProcessCreditNote(template.Subject, document);
            template.Content = ProcessCreditNote(template.Content, document);
        }

        internal void Process(EmailTemplate template, Receipt document)
        {
            template.Subject = ProcessReceipt(template.Subject, document);
            template.Content = ProcessReceipt(template.Content, document);
        }

        /// <summary>
        /// Chooses an overload by the model's runtime type, checked in the order Invoice,
        /// Quotation, CreditNote, Receipt. A null model or any other type leaves the template
        /// unchanged.
        /// </summary>
        internal void Process(EmailTemplate email, object model)
        {
            if (model is Invoice)
            {
                Process(email, model as Invoice);
                return;
            }

            if (model is Quotation)
            {
                Process(email, model as Quotation);
                return;
            }

            if (model is CreditNote)
            {
                Process(email, model as CreditNote);
                return;
            }

            if (model is Receipt)
            {
                Process(email, model as Receipt);
                return;
            }
        }
    }
}
