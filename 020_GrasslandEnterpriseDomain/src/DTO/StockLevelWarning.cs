using System;
using System.Runtime.Serialization;
using Grassland.Domain;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain.DTO
{
    /// <summary>
    /// 库存预警
    /// </summary>
    [AutoDataContract]
    [DataContract]
    public class StockLevelWarning : GrasslandStandardEntity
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
        /// 库存数量
        /// </summary>
        [DataMember]
        public double CurrentQuantity { get; set; }


        /// <summary>
        /// 最低订购量
        /// </summary>
        [DataMember]
        public double MinimumOrderQuantity { get; set; }


        /// <summary>
        /// 最后一次采购日期
        /// </summary>
        [DataMember]
        public DateTime LastPurchase { get; set; }
       
    }
}
