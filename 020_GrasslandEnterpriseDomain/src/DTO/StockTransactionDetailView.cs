/*
 * Describes one stock transaction line: when it happened, which store, the unit, cost and
 * quantity, a link to the source entity, a remark and the transaction type. Unlike the other DTOs
 * here, it does not derive from GrasslandEntity and declares its own Id.
 */
using Grassland.Declarative;
using Grassland.Domain;

using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    public class StockTransactionDetailView
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public DateTime TransactedOn { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public decimal? UnitCost { get; set; }

        [DataMember]
        public double? Quantity { get; set; }

        [DataMember]
        public int? StoreId { get; set; }

        [DataMember]
        public string StoreName { get; set; }

        [DataMember]
        public EntityLink Link { get; set; }

        [DataMember]
        public string Remark { get; set; }

        [DataMember]
        public StockTransactionType Type { get; set; }
    }
}
