/*
 * Defines the CRM document kinds, each with a fixed number. Most also carry a Document attribute
 * with ID and revision format strings, plus a Display name. The {0:D5} placeholders are .NET
 * composite format items, so with string.Format an ID of 42 reads "INV 00042" and revision 3 reads
 * "-03".
 */
using System.ComponentModel.DataAnnotations;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain
{
    public enum CRMDocumentType
    {
        [Document(
            DocumentIdFormat = "INV {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Invoice")]
        Invoice = 0,

        /// <summary>
        /// Pads to three digits rather than five, so 7 gives "RECINV 007", while 1234 is simply
        /// printed wider as "RECINV 1234".
        /// </summary>
        [Document(
            DocumentIdFormat = "RECINV {0:D3}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Recurring Invoice")]
        RecurringInvoice = 1,

        [Document(
            DocumentIdFormat = "QUO {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Quotation")]
        Quotation = 2,

        [Document(
            DocumentIdFormat = "CN {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Credit Note")]
        CreditNote = 3,

        /// <summary>
        /// Uses the same CN ID format as CreditNote.
        /// </summary>
        [Document(
            DocumentIdFormat = "CN {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Sales Protection")]
        SalesProtection = 4,

        [Document(
            DocumentIdFormat = "R {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Receipt")]
        Receipt = 5,

        [Document(
            DocumentIdFormat = "DL {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Delivery Note")]
        DeliveryNote = 6,

        [Document(
            DocumentIdFormat = "C {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Cash Bill")]
        CashBill = 7,
        /// <summary>
        /// Has no Document or Display attribute.
        /// </summary>
        CustomerStatementofAccount = 8,
    }
}
