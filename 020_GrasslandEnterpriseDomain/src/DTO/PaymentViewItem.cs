/*
 * Payment row for display, derived from GrasslandStandardEntity and serialized by data contract.
 * It carries both the ids and the loaded objects of an optional purchase order and an optional
 * purchase invoice.
 */
namespace Grassland.Enterprise.Domain.DTO
{
    using Declarative;
    using Grassland.Domain;
    using System;
    using System.Runtime.Serialization;

    [AutoDataContract]
    [DataContract]
    public class PaymentViewItem : GrasslandStandardEntity
    {
        [DataMember]
        [ItemIdentifier]
        public string DocumentId { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string PaidDocumentId { get; set; }

        [DataMember]
        public decimal Total { get; set; }

        [DataMember]
        public PaymentStatus Status { get; set; }

        [DataMember]
        public string VendorName { get; set; }

        [DataMember]
        public int? VendorId { get; set; }

        /// <summary>
        /// Each id and its object are plain auto-properties set independently, so nothing here
        /// keeps them consistent.
        /// </summary>
        [DataMember]
        public int? PurchaseOrderId { get; set; }

        [DataMember]
        public PurchaseOrder PurchaseOrder { get; set; }

        [DataMember]
        public int? PurchaseInvoiceId { get; set; }

        [DataMember]
        public PurchaseInvoice PurchaseInvoice { get; set; }
    }
}
