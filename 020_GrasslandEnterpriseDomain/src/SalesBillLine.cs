using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    public class SalesBillLine:GrasslandStandardEntity,ITaxable
    {

        /// <summary>
        /// 产品的Id
        /// </summary>
        [DataMember] public int? ProductId { get; set; }

        /// <summary>
        /// 产品对象
        /// </summary>
        [DataMember] public virtual Product Product { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [DataMember] public Double Quantity { get; set; }

        /// <summary>
        /// 此时点的单价（根据所选价格类型显示）
        /// </summary>
        [DataMember] public decimal UnitPrice { get; set; }

        /// <summary>
        /// 价格调整（优惠或溢价）
        /// </summary>
        [DataMember] public decimal? PriceAdjust { get; set; }

        /// <summary>
        /// 产品的额外描述
        /// </summary>
        [DataMember] public string DescriptionExtra { get; set; }

        /// <summary>
        /// SalesBill的Id
        /// </summary>
        [DataMember] public int SalesBillId { get; set; }

        /// <summary>
        /// SalesBill对象
        /// </summary>
        [DataMember] public virtual SalesBill SalesBill { get; set; }

        /// <summary>
        /// 实现ITaxable接口
        /// </summary>
        double? ITaxable.Quantity
        {
            // Widens the double Quantity to the nullable double that ITaxable expects; this line
            // always reports a value, never null.
            get { return Quantity; }
        }

        /// <summary>
        /// 实现ITaxable接口，无需显式声明
        /// </summary>
        [DataMember] public string TaxChargeCode { get; set; }

        /// <summary>
        /// 销售人员Id, 如果识别为null, 则对应于单据的销售人员
        /// </summary>
        [DataMember]
        public int? SalesPersonId { get; set; }

        /// <summary>
        /// 销售人员对象，也可能是团队
        /// </summary>
        [DataMember]
        public virtual SalesPerson SalesPerson { get; set; }

        /// <summary>
        /// 计算字段，计算小计金额
        /// </summary>
        public decimal? Total
        {
            // The cast applies to Quantity before the multiply, so the price math runs in decimal.
            // A quantity of 2.5 at 4.00 with an adjustment of -1.00 gives 9.00. A null adjustment
            // counts as zero, so Total is never null here. A NaN or out-of-range Quantity throws
            // on the cast.
            get { return (decimal) Quantity*UnitPrice + PriceAdjust.GetValueOrDefault(); }
        }
    }
}
