using System;
using System.Runtime.Serialization;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO
{
    /// <summary>
    /// One received payment (receipt) as a row of the receipt list report.
    /// </summary>
    [DataContract]
    public class PaymentReportItem : GrasslandEntity
    {
        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string Payee { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}
