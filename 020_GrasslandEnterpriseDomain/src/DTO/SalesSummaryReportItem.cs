/*
 * Represents one row of a sales summary report. It holds the document's type, id and dates, the
 * customer, the total, the salesperson, one summary item with its amount and value, the payment,
 * the branch and a cancelled flag. Every property is a DataMember of a data contract, and the
 * class has no logic.
 */
using Grassland.Domain;
using Grassland.Foundation;
using System;
using Grassland.Declarative;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [DataContract]
    public class SalesSummaryReportItem : GrasslandEntity
    {
        [DataMember]
        public int Id
        {
            get; set;
        }
        [DataMember]
        public string Type
        {
            get; set;
        }
        [DataMember]
        public string DocumentId
        {
            get; set;
        }
        [DataMember]
        public DateTime DocumentDate
        {
            get; set;
        }
        [DataMember]
        public DateTime CreatedDate
        {
            get; set;
        }
        [DataMember]
        public string CustomerName
        {
            get; set;
        }
        [DataMember]
        public decimal TotalValue
        {
            get; set;
        }
        [DataMember]
        public string SalesPersonName
        {
            get; set;
        }
        [DataMember]
        public string SummaryItemName
        {
            get; set;
        }
        /// <summary>
        /// SummaryItemAmount and SummaryItemValue are non-nullable decimals that default to zero,
        /// so a missing value cannot be told apart from a real zero.
        /// </summary>
        [DataMember]
        public decimal SummaryItemAmount
        {
            get; set;
        }
        [DataMember]
        public decimal SummaryItemValue
        {
            get; set;
        }
        /// <summary>
        /// PaymentValue is a string, unlike the decimal amounts, so it must be parsed before any
        /// arithmetic.
        /// </summary>
        [DataMember]
        public string PaymentValue
        {
            get; set;
        }
        [DataMember]
        public int BranchId
        {
            get; set;
        }
        [DataMember]
        public string BranchName
        {
            get; set;
        }
        [DataMember]
        public bool Canceled
        {
            get; set;
        }
    }
}
