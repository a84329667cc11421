/*
 * Carries one row of an item inquiry: the document it comes from, its date and customer, the item
 * with its quantity, unit and price, an optional salesperson, and an optional current quantity.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [DataContract]
    [Declarative.AutoDataContract]
    public class ItemInquiryReportItem : GrasslandEntity
    {
        /// <summary>
        /// DocId is the document's integer key, while DocumentId holds its string form.
        /// </summary>
        [DataMember]
        public int DocId { get; set; }

        [DataMember]
        public string DocumentId { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public string Item { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public double Quantity { get; set; }
        [DataMember]
        public string Unit { get; set; }
        [DataMember]
        public decimal UnitPrice { get; set; }

        [DataMember]
        public int? SalesPersonId { get; set; }

        [DataMember]
        public string SalesPerson { get; set; }

        /// <summary>
        /// Nullable and separate from Quantity, which belongs to the document line; a null value
        /// means no current quantity was supplied.
        /// </summary>
        [DataMember]
        public double? CurrentQuantity { get; set; }

    }
}
