using System;
using Grassland.Declarative;
using Grassland.Foundation;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    /// <summary>
    /// One row of the sales closing report. SummaryItemAmount and SummaryItemValue are nullable for
    /// documents that have no summary item.
    /// </summary>
    [AutoDataContract]
    [DataContract]
    public class CloseSalesReportItem : GrasslandEntity
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        [DataMember]
        public int Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [DataMember]
        public string Type { get; set; }
        /// <summary>
        /// 单据名称
        /// </summary>
        [DataMember]
        public string DocumentId { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        [DataMember]
        public DateTime DocumentDate { get; set; }
        /// <summary>
        /// 单据创建日期
        /// </summary>
        [DataMember]
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// 单据更新日期
        /// </summary>
        [DataMember]
        public DateTime UpdatedDate { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        [DataMember]
        public string CustomerName { get; set; }
        /// <summary>
        /// 物品或服务总价
        /// </summary>
        [DataMember]
        public decimal TotalValue { get; set; }
        /// <summary>
        /// 销售员名称
        /// </summary>
        [DataMember]
        public string SalesPersonName { get; set; }
        /// <summary>
        /// 附加项名称
        /// </summary>
        [DataMember]
        public string SummaryItemName { get; set; }
        /// <summary>
        /// 附加项数量
        /// </summary>
        [DataMember]
        public decimal? SummaryItemAmount { get; set; }
        /// <summary>
        /// 附加项总价
        /// </summary>
        [DataMember]
        public decimal? SummaryItemValue { get; set; }
        /// <summary>
        /// 付款安途
        /// </summary>
        [DataMember]
        public string PaymentValue { get; set; }
        /// <summary>
        /// 分公司ID
        /// </summary>
        [DataMember]
        public int? BranchId { get; set; }
        /// <summary>
        /// 分公司名称
        /// </summary>
        [DataMember]
        public string BranchName { get; set; }
        /// <summary>
        /// 是否关账
        /// </summary>
        [DataMember]
        public bool Closed { get; set; }

    }
}
