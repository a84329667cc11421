using System;
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO.Accounts
{
    /// <summary>
    /// Payment export row carrying knock-off details. A payment applied to several documents
    /// repeats its header fields on each row, one row per KnockOffDocumentNumber.
    /// </summary>
    [AutoDataContract]
    [DataContract]
    public class DetailPaymentTransactionExport : GrasslandEntity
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
        ///客户账号
        /// </summary>
        [DataMember]
        public string DebtorCode { get; set; }
        /// <summary>
        ///摘要
        /// </summary>
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        ///交易币
        /// </summary>
        [DataMember]
        public string CurrencyCode { get; set; }
        /// <summary>
        ///本位币与交易币的买入价格
        /// </summary>
        [DataMember]
        public decimal ToHomeRate { get; set; }
        /// <summary>
        ///交易币与债务人币种之间的汇率
        /// </summary>
        [DataMember]
        public decimal ToDebtorRate { get; set; }
        /// <summary>
        ///付款方式
        /// </summary>
        [DataMember]
        public string PaymentMethod { get; set; }
        /// <summary>
        ///单据金额
        /// </summary>
        [DataMember]
        public decimal PaymentAmount { get; set; }
        /// <summary>
        ///交易币与银行币种之间的汇率
        /// </summary>
        [DataMember]
        public decimal ToBankRate { get; set; }
        /// <summary>
        ///核销类型
        /// </summary>
        [DataMember]
        public string KnockOffDocumentType { get; set; }
        /// <summary>
        ///核销单据编号
        /// </summary>
        [DataMember]
        public string KnockOffDocumentNumber { get; set; }
        /// <summary>
        ///核销金额
        /// </summary>
        [DataMember]
        public decimal KnockOffAmount { get; set; }
    }
}
