/*
 * Carries one stock record for display: product, unit, store, quantity, matched unit cost, status,
 * source link and transaction list. HasDetails is recomputed from Transactions on each read and is
 * false for a null or empty list. Quantity is double and UnitCost is decimal, so multiplying them
 * needs an explicit conversion.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    public class StockDetailViewItem:GrasslandEntity,IId
    {
        public int Id { get; set; }
        /// <summary>
        /// Both dates are non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime On { get; set; }
        /// <summary>
        /// 最后更新日期
        /// </summary>
        public DateTime LastUpdateDate { get; set; }

        public  int ProductId { get; set; }

        public string ItemCode { get; set; }
        public string ProductName { get; set; }

        public string Unit { get; set; }
        
        /// <summary>
        /// 库存匹配的成本价（仅出库时存在）
        /// </summary>
        public decimal? UnitCost { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public double Quantity { get; set; }

        /// <summary>
        /// StoreId may be null, and StoreName is set separately; nothing here keeps the two
        /// consistent.
        /// </summary>
        public int? StoreId { get; set; }
        public string StoreName { get; set; }
        /// <summary>
        /// 库存的初始来源
        /// </summary> 
        public EntityLink Link { get; set; }
        /// <summary>
        /// 库存的状态
        /// </summary>
        public StockStatus Status { get; set; } 
        /// <summary>
        /// 库存的交易历史记录（库存出入记录）
        /// </summary>
        public List<StockTransactionDetailView> Transactions { get; set; }
        /// <summary>
        /// 是否存在交易记录
        /// </summary>
        public bool HasDetails { get { return Transactions != null && Transactions.Any(); } }
          
        public string Serial { get; set; }
    }
}
