/*
 * Holds a list of invoice lines for SampleLines to expose to views.
 */
using System.Collections.Generic;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    public class SampleLinesModel
    {
        public List<InvoiceLine> InvoiceLines { get; set; }
    }
}
