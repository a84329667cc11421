/*
 * Stock movement record for one product. It holds quantity, cost and price figures, store, stock
 * and stock state links, two EntityLink references and serial numbers. Data annotations come from
 * StockTransactionMeta through the MetadataType attribute. The constructor fills both links, and
 * TypeStatus derives a display text from TransactionType.
 */
using System;
using Grassland.Foundation;
using System.ComponentModel.DataAnnotations;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain.DTO
{
    [MetadataType(typeof(StockTransactionMeta))]
    public class StockTransactionDTO:GrasslandEntity
    {
        /// <summary>
        /// Link and Base start as fresh EntityLink instances, so a new object never exposes them as
        /// null unless they are reassigned.
        /// </summary>
        public StockTransactionDTO()
        {
            this.Link = new EntityLink();
            this.Base = new EntityLink();
        }
        public int ProductId { get; set; }

        public virtual Product Product { get; set; }

        public string ItemCode { get; set; }

        public string ProductName { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
        public Nullable<double> Quantity { get; set; }

        public Nullable<decimal> UnitCost { get; set; }

        public Nullable<decimal> SellingPrice { get; set; }

        public Nullable<decimal> Cost { get; set; }

        public string Unit { get; set; }

        public string StoreName { get; set; }
        public string DocumentId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataType(DataType.MultilineText)]
        public string Remark { get; set; }

        public StockTransactionType TransactionType { get; set; }

        /// <summary>
        /// TypeStatus is read-only and recomputed on every read from TransactionType through
        /// DisplayNameHelper. Changing TransactionType changes this text.
        /// </summary>
        public string TypeStatus
        {
            get
            {
   
               return DisplayNameHelper.GetDisplayName(this.TransactionType);
            }
            
        }

        public int? StockId { get; set; }
        public Stock Stock { get; set; }

        public Nullable<int> StoreId { get; set; }

        public Store Store { get; set; }


        public Nullable<int> StockStateId { get; set; }


        public StockState StockState { get; set; }
        
        
        public EntityLink Link { get; set; }

        public EntityLink Base { get; set; }

        public String Serial { get; set; }

        public String SecondarySerial { get; set; }

        /// <summary>
        /// Unlike the nullable Quantity, CurrentQuantity is a plain double and defaults to 0 when
        /// not set.
        /// </summary>
        public Double CurrentQuantity { get; set; }

        public DateTime Date { get; set; }
    }
}
