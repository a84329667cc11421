using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Grassland.Domain;
using Grassland.Declarative;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO
{
    /// <summary>
    /// 库存明细报表DTO
    /// </summary>
    [DataContract]
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    public class StockDetailReportDTO : GrasslandEntity
    {
        /// <summary>
        /// 库存编号
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// 入库日期
        /// </summary>
        [DataMember]
        public DateTime On { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        [DataMember]
        public DateTime LastUpdateDate { get; set; }
        
        /// <summary>
        /// 商品编号
        /// </summary>
        [DataMember]
        public int ProductId { get; set; }

        /// <summary>
        /// 商品型号
        /// </summary>
        [DataMember]
        public string ItemCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [DataMember]
        public string ProductName { get; set; }
        
        /// <summary>
        /// 商品类别编号
        /// </summary>
        [DataMember]
        public int? ProductCategoryId { get; set; }

        /// <summary>
        /// 商品类别名称
        /// </summary>
        [DataMember]
        public string ProductCategoryName { get; set; }

        /// <summary>
        /// 父级商品类别编号
        /// </summary>
        [DataMember]
        public int? ParentProductCategoryId { get; set; }

        /// <summary>
        /// 父级商品类别名称
        /// </summary>
        [DataMember]
        public string ParentProductCategoryName { get; set; }

        /// <summary>
        /// 商品单位
        /// </summary>
        [DataMember]
        public string Unit { get; set; }

        /// <summary>
        /// 商品成本
        /// </summary>
        [DataMember]
        public decimal? UnitCost { get; set; }

        /// <summary>
        /// 库存量
        /// </summary>
        [DataMember]
        public double Quantity { get; set; }

        /// <summary>
        /// 仓库编号
        /// </summary>
        [DataMember]
        public int? StoreId { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [DataMember]
        public string StoreName { get; set; }

        /// <summary>
        /// 商品品牌
        /// </summary>
        [DataMember]
        public string Brand { get; set; }

        /// <summary>
        /// 单据链接
        /// </summary>
        [DataMember]
        public EntityLink Link { get; set; }

        /// <summary>
        /// 库存状态
        /// </summary>
        [DataMember]
        public StockStatus Status { get; set; }

        /// <summary>
        /// 所有序列号
        /// </summary>
        [DataMember]
        public List<string> Serials { get; set; }

        /// <summary>
        /// 主序列号
        /// </summary>
        [DataMember]
        public string PrimarySerial { get; set; }

        /// <summary>
        /// 次序列号
        /// </summary>
        [DataMember]
        public string SecondarySerial { get; set; }
    }
}
