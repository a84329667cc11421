/*
 * Data contracts exchanged through the IBusinessAPI operations. The DataContract serializer
 * includes only properties marked DataMember, so a new property stays off the wire until it gets
 * that attribute.
 */
using System.Runtime.Serialization;

namespace BusinessAPI
{
    [DataContract]
    public class Stock
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Item { get; set; }

        [DataMember]
        public string Serial { get; set; }

        [DataMember]
        public decimal Cost { get; set; }
    }

    [DataContract]
    public class PurchaseRequestItem
    {
        [DataMember]
        public string ItemName { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Quantity and UnitPrice are nullable, so a request item may leave either one unset, and
        /// it arrives as null rather than zero.
        /// </summary>
        [DataMember]
        public double? Quantity { get; set; }

        [DataMember]
        public decimal? UnitPrice { get; set; }
    }

    [DataContract]
    public class DocumentDTO
    {
        [DataMember]
        public string LinkedDocument { get; set; }

        [DataMember]
        public int LinkedDocumentId { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public string CustomerContact { get; set; }

        [DataMember]
        public string CustomerEmail { get; set; }
    }

    [DataContract]
    public class DocumentReturnDTO
    {
        /// <summary>
        /// The returned identifier is a string, unlike the int LinkedDocumentId that a caller sends
        /// in DocumentDTO.
        /// </summary>
        [DataMember]
        public string DocumentId { get; set; }
    }

    public class InvoiceLineDTO
    {

    }

}
