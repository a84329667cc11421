/*
 * A single line of a quotation: item, description, quantity, unit value, discount, product, tax
 * charge code and unit. QuotationId and Quotation link the line back to its parent. Total is
 * computed from the line's own fields and has no stored value.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    public class QuotationLine : GrasslandStandardEntity, ITaxable
    {
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Item { get; set; }

        [DataMember, RaiseChanged("Total")]
        public decimal? UnitValue { get; set; }

        [DataMember, RaiseChanged("Total")]
        public double? Quantity { get; set; }

        [DataMember]
        public double Discount { get; set; }

        [DataMember]
        public int? ProductId { get; set; }

        [DataMember]
        public Product Product { get; set; }

        [DataMember]
        public int? No { get; set; }

        [DataMember]
        public int? Order { get; set; }

        [DataMember]
        public string TaxChargeCode { get; set; }

        public decimal? Total
        {
            get
            {
                // Total is Quantity times UnitValue, and is null when either one is missing.
                // Discount is not applied here. For example, Quantity 2.5 and UnitValue 4.00 give
                // 10.00.
                if (Quantity != null && UnitValue != null)
                {
                    // Casting the double to decimal throws OverflowException when the quantity is
                    // NaN, infinite or outside decimal's range.
                    decimal Value = (decimal)Quantity.Value;
                    return Value * UnitValue.Value;
                }
                return null;
            }
        }

        [DataMember]
        public int QuotationId {get;set;}

        [DataMember]
        public Quotation Quotation { get; set; }

        [DataMember]
        public string Unit { get; set; }

    }
}
