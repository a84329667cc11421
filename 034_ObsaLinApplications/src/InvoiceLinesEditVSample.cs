/*
 * Builds a fixed list of three invoice lines, each wrapped in an InvoiceLineVM. The first has
 * quantity and unit value, the second only item and description, and the third only number and
 * description. This gives a grid both filled and partly empty rows.
 */
using System.Collections.Generic;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    public class InvoiceLinesEditVSample
    {
        public List<InvoiceLineVM> InvoiceLines { set; get; }

        public InvoiceLinesEditVSample()
        {
            InvoiceLines = new List<InvoiceLineVM>
            {
                new InvoiceLineVM( new InvoiceLine
            {
                No = 1,
                Item = "Item 1",
                Description = "Description for 1",
                Quantity = 16d,
                UnitValue = 20
            }),
            new InvoiceLineVM( new InvoiceLine
            {
                No = 2,
                Item = "Item 2",
                Description = "Description for 2"
                
            }),new InvoiceLineVM( new InvoiceLine
            {
                No = 3,
                Description = "Description"
                
            })
            };
        }
    }


}
