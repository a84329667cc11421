/*
 * Fixed sample values for the invoice view: status display is always on, and each read of Model
 * returns a new open invoice.
 */
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    public class InvoiceVSample
    {
        public bool DisplayStatus
        {
            get
            {
                return true;
            }
        }
        public Invoice Model
        {
            get
            {
                return new Invoice { Status = InvoiceStatus.Open };
            }
        }
    }

}
