/*
 * One stock movement of a product: quantity, unit, unit cost and cost, a transaction type, and
 * optional links to a stock record, store and stock state. Two EntityLink values, Link and Base,
 * relate the movement to other entities. A serial, a running CurrentQuantity and a second serial
 * held in the Dynamic bag complete the record. Through MetadataType, the ItemIdentifier attribute
 * on StockTransactionMeta.Id is matched by name to the entity's Id.
 */
namespace Grassland.Enterprise.Domain
{
    using Grassland.Declarative;
    using Grassland.Domain;
    using Grassland.Foundation;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Newtonsoft.Json;

    [MetadataType(typeof(StockTransactionMeta))]
    public partial class StockTransaction : GrasslandAuditable
    {
        /// <summary>
        /// Both links start as new objects, so callers can set their fields without a null check.
        /// </summary>
        public StockTransaction()
        {
            Link = new EntityLink();
            Base = new EntityLink();
        }

        public int ProductId { get; set; }

        public virtual Product Product { get; set; }

        public double? Quantity { get; set; }

        public decimal? UnitCost { get; set; }

        /// <summary>
        /// Cost is stored on its own; nothing here computes it from Quantity and UnitCost.
        /// </summary>
        public decimal? Cost { get; set; }

        public string Unit { get; set; }

        [DataType(DataType.MultilineText)]
        public string Remark { get; set; }

        public StockTransactionType TransactionType { get; set; }

        public int? StockId { get; set; }

        public Stock Stock { get; set; }

        public int? StoreId { get; set; }

        public Store Store { get; set; }

        public int? StockStateId { get; set; }

        public StockState StockState { get; set; }

        public EntityLink Link { get; set; }

        public EntityLink Base { get; set; }

        public string Serial { get; set; }

        /// <summary>
        /// Unlike the nullable Quantity, this is never null and defaults to 0.
        /// </summary>
        public double CurrentQuantity { get; set; }

        /// <summary>
        /// It is excluded from mapping and serialization and stored under the "SecondarySerial"
        /// key. It returns null when absent and raises its own change notice after it is written.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public string SecondarySerial
        {
            get
            {
                if (this.Dynamic.ContainsProperty("SecondarySerial"))
                {
                    return this.Dynamic.GetProperty<string>("SecondarySerial");
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this.Dynamic.SetProperty("SecondarySerial", value);
                this.OnPropertyChanged("SecondarySerial");
            }
        }
    }

    /// <summary>
    /// Only used as a metadata source: its members supply attributes for same-named
    /// StockTransaction members.
    /// </summary>
    public class StockTransactionMeta
    {
        [ItemIdentifier()]
        public int Id { get; set; }
    }
}
