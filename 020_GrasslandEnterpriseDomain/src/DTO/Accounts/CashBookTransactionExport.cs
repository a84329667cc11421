using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO.Accounts
{
    /// <summary>
    /// Cash book detail line. DocumentNumber here is the offsetting document's number and does not
    /// point back to the header row.
    /// </summary>
    [AutoDataContract]
    [DataContract]
    public class CashBookTransactionExport : GrasslandEntity
    {
        /// <summary>
        ///科目编号
        /// </summary>
        [DataMember]
        public string AccountNumber { get; set; }
        /// <summary>
        ///科目名
        /// </summary>
        [DataMember]
        public string AccountDescription { get; set; }
        /// <summary>
        ///分录摘要
        /// </summary>
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        ///交易金额
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }
        /// <summary>
        ///税码
        /// </summary>
        [DataMember]
        public string TaxType { get; set; }
        /// <summary>
        ///税额
        /// </summary>
        [DataMember]
        public decimal GST { get; set; }
        /// <summary>
        ///对冲单编号
        /// </summary>
        [DataMember]
        public string DocumentNumber { get; set; }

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
