/*
 * Report row pairing a customer name with a nullable credit limit and a non-nullable used amount,
 * so a missing limit reads as null while Used defaults to zero.
 */
namespace Grassland.Enterprise.Domain.DTO
{
    using Declarative;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    using Grassland.Foundation;

    [AutoDataContract]
    [DataContract]
    public class CustomerCreditLimitReportItem : GrasslandEntity
    {
        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public decimal? CreditLimit { get; set; }

        [DataMember]
        public decimal Used { get; set; }

    }
}
