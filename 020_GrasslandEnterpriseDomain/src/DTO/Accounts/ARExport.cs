using System;
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO.Accounts
{
    /// <summary>
    /// Flat accounts receivable export row: one record per detail line, with the header fields
    /// repeated on each line. AutoDataContract and DataContract decide which members are
    /// serialised.
    /// </summary>
    [AutoDataContract]
    [DataContract]
    public class ARExport : GrasslandEntity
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
        ///销售员
        /// </summary>
        [DataMember]
        public string SalesAgent { get; set; }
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
        ///备注
        /// </summary>
        [DataMember]
        public string Note { get; set; }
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
        ///项目编号
        /// </summary>
        [DataMember]
        public string ProjNumber { get; set; }
        /// <summary>
        ///部门编号
        /// </summary>
        [DataMember]
        public string DeptNumber { get; set; }
        /// <summary>
        ///税码
        /// </summary>
        [DataMember]
        public string TaxType { get; set; }
        /// <summary>
        ///税额
        /// </summary>
        [DataMember]
        public decimal TaxAmount { get; set; }
        /// <summary>
        ///产品价格
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }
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
