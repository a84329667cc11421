/*
 * Supplies a hard-coded PreviewInvoices list of four identical date strings plus a closing text
 * entry, built anew on every read.
 */
using System.Collections.Generic;
using System.Collections;

namespace ObsaLin.Applications
{
    public class RecurringInvoiceVSample
    {
        public IEnumerable<string> PreviewInvoices
        {
            get
            {
                return new List<string>() {
                "27-11-2012",
                "27-11-2012",
                "27-11-2012",
                "27-11-2012",
                "and more..."
            };
            }
        }
    }
}
