/*
 * Purchase order line entity: it holds item, quantity, unit value, discount and links to its
 * order, product, purchase item, requisition line and goods received note lines. Total has no
 * setter and is computed from Quantity and UnitValue, so the OnPropertyChanged override sends a
 * "Total" notification whenever either input changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Grassland.Domain;
using Grassland.Declarative;
using System.Runtime.Serialization;
using System.Linq.Expressions;
#region SingleBlockAmender

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public class PurchaseOrderLine:GrasslandStandardEntity,ITaxable
    {
        public PurchaseOrderLine()
        {
            // Starting with an empty list lets callers add received lines without first checking
            // for null.
            this.GoodsReceivedNoteLines = new List<GoodsReceivedNoteLine>();

        }
        public override  void OnPropertyChanged(string propertyName)
        {
            // The property names are matched as literal strings, so renaming Quantity or UnitValue
            // without updating these strings stops Total notifications.
            if (propertyName == "Quantity" || propertyName=="UnitValue")
            {
                this.OnPropertyChanged("Total");
            }
            base.OnPropertyChanged(propertyName);
        }
        
        [DataMember]
        public int PurchaseOrderId { get; set; }
        [DataMember]
        public virtual PurchaseOrder PurchaseOrder { get; set; }
        [DataMember]
        public string Item { get; set; }
        [RaiseChanged("Total")]
        [DataMember]
        public decimal? UnitValue { get; set; }
        [RaiseChanged("Total")]
        [DataMember]
        public double? Quantity { get; set; }
        [DataMember]
        public double? Discount { get; set; }
       
        [DataMember]
        public int? No { get; set; }
        [DataMember]
        public int? Order { get; set; }
        [DataMember]
        public string Unit { get; set; }
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int? PurchaseItemId { get; set; }
        [DataMember]
        public virtual PurchaseItem PurchaseItem { get; set; }

        [DataMember]
        public int? ProductId { get; set; }
        [DataMember]
        public virtual Product Product { get; set; }
        /// <summary>
        /// Total has no DataMember attribute, so it is not serialized and is recomputed on each
        /// read.
        /// </summary>
        public Decimal? Total
        {
            get
            {
                // The result is null if either input is missing. For example, Quantity 2.5 and
                // UnitValue 4.00 give 10.00. Discount is not applied. Casting a NaN, infinite or
                // out-of-range double to decimal throws OverflowException.
                return (!Quantity.HasValue || !UnitValue.HasValue) ? (Decimal?)null : (Decimal)Quantity * UnitValue;
            }
        }

        [DataMember]
        public virtual ICollection<GoodsReceivedNoteLine> GoodsReceivedNoteLines { get; set; }

        /// <summary>
        /// The ForeignKey attribute names the navigation property below, so this property becomes
        /// its key column instead of a conventionally named one.
        /// </summary>
        [ForeignKey("PurchaseRequisitionLine")]
        [DataMember]
        public int? PurchaseRequisitionLine_Id { get; set; }

        [DataMember]
        public virtual PurchaseRequisitionLine PurchaseRequisitionLine { get; set; }
        [DataMember]
        public string TaxChargeCode{ get; set; }
    }

}
#endregion
