/*
 * Represents one line of a self-billed invoice, linked to its invoice and optionally to a product.
 * It carries item text, unit value, quantity, discount, ordering fields and the tax charge code
 * required by ITaxable. Total is computed from the quantity and unit value rather than stored.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public class SelfBilledInvoiceLine : GrasslandStandardEntity, ITaxable
    {
        [DataMember]
        public int SelfBilledInvoiceId { get; set; }

        [DataMember]
        public SelfBilledInvoice SelfBilledInvoice { get; set; }

        [DataMember]
        public string Item { get; set; }

        [DataMember]
        [RaiseChanged("Total")]
        public decimal? UnitValue { get; set; }
        [DataMember]
        [RaiseChanged("Total")]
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
        public int? ProductId { get; set; }

        [DataMember]
        public Product Product { get; set; }

        
        /// <summary>
        /// Total has no DataMember, so it stays outside the data contract. It is null if Quantity
        /// or UnitValue is null; otherwise it is Quantity cast to decimal times UnitValue, e.g. 2.5
        /// × 4.00 = 10.00. Discount is not applied.
        /// </summary>
        public decimal? Total
        {
            get
            {
                if (Quantity != null && UnitValue != null)
                    return (decimal)Quantity.Value * UnitValue.Value;

                return null;
            }
        }

        [DataMember]
        public string TaxChargeCode { get; set; }
    }
}
