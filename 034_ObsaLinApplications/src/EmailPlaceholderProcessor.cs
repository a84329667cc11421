/*
 * Fills placeholders in an email template's subject and content with values from an invoice,
 * quotation, credit note or receipt, and writes the results back into the template object. The
 * object overload picks the typed overload by runtime type. Each typed path reads the placeholder
 * list by reflection from EmailTemplatePlaceholder, pairing each property's tuple Item1 with the
 * property name. Matches are then replaced with a value chosen by that name. The company name
 * comes from the first CompanyProfile returned by the injected service.
 */
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ObsaLin.Applications
{
    public class EmailPlaceholderProcessor
    {
        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfiles { get; set; }

        /// <summary>
        /// Subject and content are processed separately with the same placeholder list, so a
        /// placeholder is replaced in both. The template passed in is modified in place.
        /// </summary>
        public void Process(EmailTemplate template, Invoice document)
        {
            template.Subject = ProcessInvoice(template.Subject, document);
            template.Content = ProcessInvoice(template.Content, document);
        }

        /// <summary>
        /// 向报价单模板占位符中传值
        /// </summary>
        /// <param name="text">获取或设置文本</param>
        /// <param name="quotation">报价单实例</param>
        string ProcessQuotation(string text, Quotation quotation)
        {
            // Each public property is read with a null target, so each must be static and hold a
            // Tuple<string, string>, otherwise the cast throws InvalidCastException. Item1 becomes
            // the regex pattern and the property name becomes the switch key.
            var placeholders = typeof(EmailTemplatePlaceholder)
                .GetProperties()
                .Select(x => new Tuple<string, string>(((Tuple<string, string>)x.GetValue(null, null)).Item1, x.Name))
                .ToList();
            foreach (var placeholder in placeholders)
            {
                // Null or empty text is returned unchanged. Because the check sits inside the
                // loop, once the text becomes empty the remaining placeholders are skipped.
                if (!string.IsNullOrEmpty(text))
                {
                    // Property names not matched by the switch keep this empty value, so their
                    // matches are deleted from the text rather than left in place.
                    var val = string.Empty;
                    switch (placeholder.Item2)
                    {
                        case "CompanyName":
                            // First throws InvalidOperationException when no company profile
                            // exists. The collection is fetched for each text processed, whether
                            // or not the text contains the placeholder.
                            val = CompanyProfiles.GetCollection().First().Name;
                            break;
                        case "CustomerName":
                            val = quotation.CustomerName;
                            break;
                        case "ContactPerson":
                            val = quotation.CustomerContactPerson;
                            break;
                        case "DocumentName":
                            val = quotation.DocumentId;
                            break;
                        case "DocumentDate":
                            // The "d" format gives the current culture's short date pattern, and
                            // "c" below gives its currency format.
                            val = quotation.Date.ToString("d");
                            break;
                        case "Total":
                            val = quotation.Currency.Total.ToString("c");
                            // Regex.Replace treats $ in a replacement as a substitution marker, so
                            // it is doubled to stay literal. For example, a total of 1234.5
                            // formatted as "$1,234.50" would insert group 1, the matched
                            // placeholder itself, followed by ",234.50". Written as "$$1,234.50",
                            // it outputs "$1,234.50".
                            val = val.Replace("$", "$$");
                            break;
                    }
                    // The pattern is wrapped in a capture group and matched as a regex, so any
                    // metacharacters in Item1 act as regex syntax. Every match is replaced, and a
                    // null document field removes the placeholder.
                    text = Regex.Replace(text, $"({placeholder.Item1})", val ?? string.Empty);
                }
            }
            return text;
        }

        /// <summary>
        /// Same steps as ProcessQuotation, with the values taken from the invoice.
        /// </summary>
        string ProcessInvoice(string text, Invoice invoice)
        {
            var placeholders = typeof(EmailTemplatePlaceholder)
                .GetProperties()
                .Select(x => new Tuple<string, string>(((Tuple<string, string>)x.GetValue(null, null)).Item1, x.Name))
                .ToList();
            foreach (var placeholder in placeholders)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    var val = string.Empty;
                    switch (placeholder.Item2)
                    {
                        case "CompanyName":
                            val = CompanyProfiles.GetCollection().First().Name;
                            break;
                        case "CustomerName":
                            val = invoice.CustomerName;
                            break;
                        case "ContactPerson":
                            val = invoice.CustomerContactPerson;
                            break;
                        case "DocumentName":
                            val = invoice.DocumentId;
                            break;
                        case "DocumentDate":
                            val = invoice.Date.ToString("d");
                            break;
                        case "Total":
                            val = invoice.Currency.Total.ToString("c");
                            val = val.Replace("$", "$$");
                            break;
                    }
                    text = Regex.Replace(text, $"({placeholder.Item1})", val ?? string.Empty);
                }
            }
            return text;
        }

        /// <summary>
        /// Same steps as ProcessQuotation, with the values taken from the credit note.
        /// </summary>
        string ProcessCreditNote(string text, CreditNote creditNote)
        {
            var placeholders = typeof(EmailTemplatePlaceholder)
                .GetProperties()
                .Select(x => new Tuple<string, string>(((Tuple<string, string>)x.GetValue(null, null)).Item1, x.Name))
                .ToList();
            foreach (var placeholder in placeholders)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    var val = string.Empty;
                    switch (placeholder.Item2)
                    {
                        case "CompanyName":
                            val = CompanyProfiles.GetCollection().First().Name;
                            break;
                        case "CustomerName":
                            val = creditNote.CustomerName;
                            break;
                        case "ContactPerson":
                            val = creditNote.CustomerContactPerson;
                            break;
                        case "DocumentName":
                            val = creditNote.DocumentId;
                            break;
                        case "DocumentDate":
                            val = creditNote.Date.ToString("d");
                            break;
                        case "Total":
                            val = creditNote.Currency.Total.ToString("c");
                            val = val.Replace("$", "$$");
                            break;
                    }
                    text = Regex.Replace(text, $"({placeholder.Item1})", val ?? string.Empty);
                }
            }
            return text;
        }

        /// <summary>
        /// Same steps as ProcessQuotation, with the values taken from the receipt.
        /// </summary>
        string ProcessReceipt(string text, Receipt receipt)
        {
            var placeholders = typeof(EmailTemplatePlaceholder)
                .GetProperties()
                .Select(x => new Tuple<string, string>(((Tuple<string, string>)x.GetValue(null, null)).Item1, x.Name))
                .ToList();
            foreach (var placeholder in placeholders)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    var val = string.Empty;
                    switch (placeholder.Item2)
                    {
                        case "CompanyName":
                            val = CompanyProfiles.GetCollection().First().Name;
                            break;
                        case "CustomerName":
                            val = receipt.CustomerName;
                            break;
                        case "ContactPerson":
                            val = receipt.CustomerContactPerson;
                            break;
                        case "DocumentName":
                            val = receipt.DocumentId;
                            break;
                        case "DocumentDate":
                            val = receipt.Date.ToString("d");
                            break;
                        case "Total":
                            val = receipt.Currency.Total.ToString("c");
                            val = val.Replace("$", "$$");
                            break;
                    }
                    text = Regex.Replace(text, $"({placeholder.Item1})", val ?? string.Empty);
                }
            }
            return text;
        }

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
        /// Types are tested in the order Invoice, Quotation, CreditNote, Receipt. A model of none
        /// of these types, or null, leaves the email untouched.
        /// </summary>
        internal void Process(EmailTemplate email, object model)
        {
            if (model is Invoice)
            {
                Process(email, model as Invoice);
            }
            else if (model is Quotation)
            {
                Process(email, model as Quotation);
            }
            else if (model is CreditNote)
            {
                Process(email, model as CreditNote);
            }
            else if (model is Receipt)
            {
                Process(email, model as Receipt);
            }
        }
    }
}
