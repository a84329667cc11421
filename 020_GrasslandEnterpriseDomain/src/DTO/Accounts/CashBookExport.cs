using System;
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO.Accounts
{
    /// <summary>
    /// Flat cash book export record with the header fields only. Detail lines are in
    /// CashBookTransactionExport.
    /// </summary>
    [AutoDataContract]
    [DataContract]
    public class CashBookExport : GrasslandEntity
    {
        /// <summary>
        ///单据编号
        /// </summary>
        [DataMember]
        public string DocumentNumber { get; set; }
        /// <summary>
        ///单据日期
        /// </summary>
        [DataMember]
        public DateTime DocumentDate { get; set; }
        /// <summary>
        ///摘要
        /// </summary>
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        ///收款方
        /// </summary>
        [DataMember]
        public string ReceiveFrom { get; set; }
        /// <summary>
        ///付款方式
        /// </summary>
        [DataMember]
        public string PaymentMethod { get; set; }
        /// <summary>
        ///交易金額
        /// </summary>
        [DataMember]
        public decimal PaymentAmount { get; set; }
        /// <summary>
        ///包涵税金
        /// </summary>
        [DataMember]
        public bool InclusiveTax { get; set; }
        /// <summary>
        ///未税总价
        /// </summary>
        [DataMember]
        public decimal BeforeTaxAmount { get; set; }
    }
}
