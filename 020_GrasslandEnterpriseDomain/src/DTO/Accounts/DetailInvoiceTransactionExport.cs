using System;
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO.Accounts
{
    /// <summary>
    /// Invoice export row, one per detail line. TaxableAmount, TaxAdjustment and Amount are
    /// separate fields, and none of them is worked out in this class.
    /// </summary>
    [AutoDataContract]
    [DataContract]
    public class DetailInvoiceTransactionExport : GrasslandEntity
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
        ///收款方
        /// </summary>
        [DataMember]
        public string DebtorCode { get; set; }
        /// <summary>
        ///日记账类型
        /// </summary>
        [DataMember]
        public string JournalType { get; set; }
        /// <summary>
        ///付款期限
        /// </summary>
        [DataMember]
        public string DisplayTerm { get; set; }
        /// <summary>
        ///摘要
        /// </summary>
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        ///交易币币
        /// </summary>
        [DataMember]
        public string CurrencyCode { get; set; }
        /// <summary>
        ///交易对本币
        /// </summary>
        [DataMember]
        public decimal CurrencyRate { get; set; }
        /// <summary>
        ///包涵税金
        /// </summary>
        [DataMember]
        public bool InclusiveTax { get; set; }
        /// <summary>
        ///科目编号
        /// </summary>
        [DataMember]
        public string AccountNumber { get; set; }
        /// <summary>
        ///交易对科目本位币
        /// </summary>
        [DataMember]
        public decimal ToAccountRate { get; set; }
        /// <summary>
        ///分录摘要
        /// </summary>
        [DataMember]
        public string DetailDescription { get; set; }
        /// <summary>
        ///税码
        /// </summary>
        [DataMember]
        public string TaxType { get; set; }
        /// <summary>
        ///未税額
        /// </summary>
        [DataMember]
        public decimal TaxableAmount { get; set; }
        /// <summary>
        ///程序带过来
        /// </summary>
        [DataMember]
        public decimal TaxAdjustment { get; set; }
        /// <summary>
        ///收款金额
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }
    }
}
