/*
 * Replaces date placeholders in an invoice's remark and line descriptions with text formatted from
 * one date; the invoice overload passes each text to the string overload.
 */
using Grassland.Enterprise.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ObsaLin.Applications
{
    public class DatePlaceholderProcessor
    {
        public static void Process(Invoice invoice, DateTime date)
        {
            invoice.Document.Remark = Process(invoice.Remark, date);

            foreach (var item in invoice.InvoiceLines)
            {
                item.Description = Process(item.Description, date);
            }
        }

        public static string Process(string text, DateTime date)
        {
            // Each public static property of DatePlaceholder that holds a Tuple<string,string>
            // gives a pair: Item1 is used as a regex pattern and Item2 as a date format.
            List<Tuple<string, string>> placeholer = typeof(DatePlaceholder).GetProperties()
                .Select(x => x.GetValue(null, null))
                .OfType<Tuple<string, string>>().ToList();

            foreach (Tuple<string, string> p in placeholer)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // Pairs apply one after another in reflection order, so later patterns see
                    // earlier replacements; null or empty text comes back unchanged.
                    text = Regex.Replace(text, "(" + p.Item1 + ")", date.ToString(p.Item2));
                }
            }

            return text;
        }
    }
}
