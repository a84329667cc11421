/*
 * Data-contract row for a settlement report: one payment with its time, type, reference, amount,
 * document id and optional payment method id.
 */
using System;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Foundation.DTO;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    public class SettlementReportItem : GrasslandEntity
    {
        [DataMember]
        public DateTime PaymentTime { get; set; }

        [DataMember]
        public string PaymentType { get; set; }

        [DataMember]
        public string Reference { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public int? PaymentMethodId { get; set; }

        [DataMember]
        public string DocumentId { get; set; }

        /// <summary>
        /// Debit and Credit are nullable and stored apart from Amount; nothing here derives one
        /// from another.
        /// </summary>
        [DataMember]
        public decimal? Debit { get; set; }

        [DataMember]
        public decimal? Credit { get; set; }
    }
}
