/*
 * Defines the tokens that email templates may contain, each property pairing a token with a sample
 * value. A new pair is built on every read, and EmailPlaceholderProcessor matches these property
 * names in its switch.
 */
using System;

namespace ObsaLin.Applications
{
    public static class EmailTemplatePlaceholder
    {
        public static Tuple<string, string> CompanyName
        {
            get { return new Tuple<string, string>("@CompanyName", "Grassland Company"); }
        }

        public static Tuple<string, string> CustomerName
        {
            get { return new Tuple<string, string>("@CustomerName", "Sample Customer Ltd"); }
        }

        public static Tuple<string, string> ContactPerson
        {
            get { return new Tuple<string, string>("@ContactPerson", "Mr Smith"); }
        }

        public static Tuple<string, string> DocumentName
        {
            get { return new Tuple<string, string>("@DocumentName", "DOC 00035"); }
        }

        public static Tuple<string, string> DocumentDate
        {
            // The sample value follows today's date in the current culture's short date format.
            get { return new Tuple<string, string>("@DocumentDate", DateTime.Today.ToString("d")); }
        }

        public static Tuple<string, string> Total
        {
            // The sample is shown as currency in the current culture, e.g. "$6,045.00" under
            // en-US.
            get { return new Tuple<string, string>("@Total", 6045.ToString("c")); }
        }
    }
}
