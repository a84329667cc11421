/*
 * Models one line of a goods received note. It links to its note, to the purchase order line it
 * fulfils and, optionally, to a product. The purchased, received and current quantities are all
 * nullable. From them BalanceQuantity computes what is still to come. The quality control number
 * is kept in the entity's Dynamic property store instead of its own column or data member.
 */
using Grassland.Domain;
using Grassland.Foundation;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [DataContract]
    [Declarative.AutoDataContract]
    [Declarative.AutoNotifyPropertyChanged]
    public class GoodsReceivedNoteLine : GrasslandStandardEntity
    {
        #region Properties
        [DataMember]
        public string Item { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public double? PurchasedQuantity { get; set; }
        [DataMember]
        public double? ReceivedQuantity { get; set; }
        [DataMember]
        public double? Quantity { get; set; }
        [DataMember]
        public int GoodsRecevedNoteId { get; set; }
        [DataMember]
        public virtual GoodsReceivedNote GoodsReceivedNote { get; set; }
        [DataMember]
        public int PurchaseOrderLineId { get; set; }
        [DataMember]
        public virtual PurchaseOrderLine PurchaseOrderLine { get; set; }
        [DataMember]
        public int? ProductId { get; set; }
        [DataMember]
        public virtual Product Product { get; set; }
        [DataMember]
        public int? No { get; set; }
        [DataMember]
        public int? Order { get; set; }

        [DataMember]
        public string Unit { get; set; }


        /// <summary>
        /// Returns null if PurchasedQuantity or ReceivedQuantity is null. Otherwise it returns
        /// purchased minus received, minus Quantity when Quantity is set. For example, 10
        /// purchased, 4 received and 3 now gives 3; with Quantity null it gives 6.
        /// </summary>
        public double? BalanceQuantity
        {
            get
            {
                if (PurchasedQuantity != null && ReceivedQuantity != null)
                {
                    if (Quantity == null)
                        return PurchasedQuantity - ReceivedQuantity;
                    else
                        return PurchasedQuantity - ReceivedQuantity - Quantity;
                }
                return null;
            }
        }


        /// <summary>
        /// NotMapped keeps it out of the database model and IgnoreDataMember keeps it out of
        /// serialization. The value lives in Dynamic under the key "QualityControlNumber", so
        /// whether it is saved or sent depends on how Dynamic is handled.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public string QualityControlNumber
        {
            get
            {
                // The getter checks for the key first and returns null when it has never been set,
                // instead of reading a missing entry.
                if (Dynamic.ContainsProperty("QualityControlNumber"))
                    return Dynamic.GetProperty<string>("QualityControlNumber");
                else return null;
            }
            set
            {
                Dynamic.SetProperty("QualityControlNumber", value);
                // After writing to Dynamic, the setter raises the change notice itself under the
                // property's name, so bound listeners still see the update.
                this.OnPropertyChanged("QualityControlNumber");
            }
        }
        #endregion
    }
}
