using System;
using Grassland.Foundation;
using System.Runtime.Serialization;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain.DTO
{
    /// <summary>
    /// 库存概况统计报表DTO
    /// </summary>
    [AutoDataContract]
    [DataContract]
    public class StockOnHandReportItem : GrasslandEntity
    {
        /// <summary>
        /// 商品编号
        /// </summary>
        [DataMember]
        public int ProductId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [DataMember]
        public string ProductName { get; set; }

        /// <summary>
        /// 期初库存数
        /// </summary>
        [DataMember]
        public int Previous { get; set; }

        /// <summary>
        /// 采购入库数
        /// </summary>
        [DataMember]
        public int? Bought { get; set; }
        
        /// <summary>
        /// 销售出库数
        /// </summary>
        [DataMember]
        public int? Sold { get; set; }

        /// <summary>
        /// 领用出库数
        /// </summary>
        [DataMember]
        public int Requisitioned { get; set; }
        
        /// <summary>
        /// 采购退货出库数
        /// </summary>
        [DataMember]
        public int? PurchaseReturned { get; set; }

        /// <summary>
        /// 销售退货入库数
        /// </summary>
        [DataMember]
        public int? SalesReturn { get; set; }

        /// <summary>
        /// 其他入库数
        /// </summary>
        [DataMember]
        public int? Received { get; set; }
        
        /// <summary>
        /// 其他出库数
        /// </summary>
        [DataMember]
        public int? Issued { get; set; }

        /// <summary>
        /// 库存数
        /// </summary>
        [DataMember]
        public int? OnHand { get; set; }

        /// <summary>
        /// 库存金额
        /// </summary>
        [DataMember]
        public decimal Cost { get; set; }

        /// <summary>
        /// 最后采购时间
        /// </summary>
        [DataMember]
        public DateTime? LastPurchase { get; set; }

        /// <summary>
        /// 分店名称
        /// </summary>
        [DataMember]
        public string BranchName { get; set; }
    }
}
