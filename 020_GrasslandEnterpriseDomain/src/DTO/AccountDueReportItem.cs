/*
 * Carries one row of an account-due report as a flat data-contract object with automatic
 * properties and no logic; the row is keyed by Id and optionally tied to a customer. LastInvoice,
 * LastPayment, DayPastDue and AmountRemaining are nullable, so a row may lack them. Date,
 * OriginalAmount and CreatedOn are value types that fall back to DateTime.MinValue or zero when
 * unset.
 */
namespace Grassland.Enterprise.Domain.DTO
{
    using Declarative;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    using Grassland.Foundation;

    [AutoDataContract]
    [DataContract]
    public class AccountDueReportItem : GrasslandEntity
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public Nullable<int> CustomerId { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        [DataMember]
        public Nullable<System.DateTime> LastInvoice { get; set; }

        [DataMember]
        public Nullable<System.DateTime> LastPayment { get; set; }

        [DataMember]
        public string DocumentType { get; set; }

        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public decimal OriginalAmount { get; set; }

        [DataMember]
        public Nullable<int> DayPastDue { get; set; }

        [DataMember]
        public Nullable<decimal> AmountRemaining { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

    }
}
