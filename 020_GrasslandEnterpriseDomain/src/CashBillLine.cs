/*
 * Describes one line of a cash bill: item text, unit price, quantity, discount, ordering, unit, an
 * optional product and the owning bill. Total is computed rather than stored. It is quantity times
 * unit price, or null if either is missing; for example, 2.5 × 4.00 gives 10.00. Both inputs are
 * marked to signal that Total changed. CurrentQuantity is held in the Dynamic property bag instead
 * of a column, for spreadsheet pricing.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Newtonsoft.Json;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    public class CashBillLine : GrasslandStandardEntity, ITaxable
    {
        /// <summary>
        /// 项目名
        /// </summary>
        [DataMember]
        public string Item { get;  set; }

        /// <summary>
        /// 项目描述
        /// </summary>
        [DataMember]
        public string Description { get;  set; }

        /// <summary>
        /// 单价
        /// </summary>
        [RaiseChanged("Total")]
        [DataMember]
        public decimal? UnitValue { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [RaiseChanged("Total")]
        [DataMember]
        public double? Quantity { get;  set; }
        /// <summary>
        /// 折扣
        /// </summary>
        [DataMember]
        public double? Discount { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [DataMember]
        public int? No { get; set; }
        /// <summary>
        /// 顺序
        /// </summary>
        [DataMember]
        public int? Order { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [DataMember]
        public string Unit { get; set; }

        /// <summary>
        /// Nullable, so a line need not reference any product; Product is the matching navigation
        /// property.
        /// </summary>
        [DataMember]
        public int? ProductId { get; set; }

        [DataMember]
        public virtual Product Product { get; set; }

        /// <summary>
        /// Non-nullable key, so every line must belong to a cash bill; CashBill is its navigation
        /// property.
        /// </summary>
        [DataMember]
        public int CashBillId { get; set; }

        [DataMember]
        public virtual CashBill CashBill { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        public decimal? Total => 
            Quantity.HasValue && UnitValue.HasValue ? (decimal)Quantity.Value * UnitValue.Value: (decimal?) null;

        [DataMember]
        public string TaxChargeCode { get; set; }

        // 以下属性将在电子表格计价时被使用

        /// <summary>
        /// 当前数量
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public double? CurrentQuantity
        {
            get
            {
                // Checking for the key first makes a line whose bag never received a value read as
                // null.
                if (Dynamic.ContainsProperty("CurrentQuantity"))
                    return Dynamic.GetProperty<double?>("CurrentQuantity");
                else
                    return null;
            }
            set
            {
                // The value lives only in the Dynamic bag, because the property is NotMapped and
                // IgnoreDataMember and so is neither stored as a column nor serialized.
                Dynamic.SetProperty("CurrentQuantity", value);
                // Raised by hand, since the setter writes to the bag rather than to a backing
                // field.
                OnPropertyChanged("CurrentQuantity");
            }
        }

    }
}
