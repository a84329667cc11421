/*
 * Defines the ERP document kinds with explicit numbers. PurchaseOrder, GoodsReceivedNote and
 * PurchaseRequisition carry Document and Display attributes, using five-digit padded IDs and
 * two-digit revisions.
 */
using System.ComponentModel.DataAnnotations;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain
{
    public enum ERPDocumentType
    {
        [Document(
            DocumentIdFormat = "PO {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Purchase Order")]
        PurchaseOrder = 0,

        [Document(
            DocumentIdFormat = "GRN {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Goods Received Note")]
        GoodsReceivedNote = 1,

        /// <summary>
        /// These stock members and BillOfMaterial have no Document or Display attribute.
        /// </summary>
        StockTransfer = 2,
        StockIssue = 3,
        StockReceive = 4,
        // Members the callers use under these names.
        BillOfMaterial = 5,

        [Document(
            DocumentIdFormat = "PR {0:D5}",
            RevisionFormat = "-{0:D2}"
        )]
        [Display(Name = "Purchase Requisition")]
        PurchaseRequisition = 6
    }
}
