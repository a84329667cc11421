/*
 * Holds one customer's receivable amounts spread over six fixed buckets, with a Total worked out
 * from them, and a query model that adds a customer id to the base query fields.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [DataContract]
    public class ReceivableAgingReportItem : GrasslandEntity
    {
        [DataMember]
        public String CustomerName { get; set; }
        [DataMember]
        public decimal BelowThirty { get; set; }
        [DataMember]
        public decimal Sixty { get; set; }
        [DataMember]
        public decimal Ninety { get; set; }
        [DataMember]
        public decimal HundredTweenty { get; set; }
        [DataMember]
        public decimal HundredFifty { get; set; }
        [DataMember]
        public decimal AboveHundredFifty { get; set; }
        /// <summary>
        /// Computed on every read as the sum of the six buckets and has no setter or [DataMember];
        /// for example, 100 in BelowThirty, 50 in Sixty and zero elsewhere give 150.
        /// </summary>
        public decimal Total
        {
            get
            {
                return BelowThirty + Sixty + Ninety + HundredTweenty + HundredFifty + AboveHundredFifty;
            }
        }
    }

    /// <summary>
    /// Adds a CustomerId to whatever the base QueryModel carries.
    /// </summary>
    public class ReceivableAgingReportItemQueryModel : Grassland.Foundation.DTO.QueryModel
    {
        public int CustomerId { get; set; }
    }
}
