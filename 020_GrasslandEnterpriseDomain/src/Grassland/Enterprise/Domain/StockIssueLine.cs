/*
 * One line of a stock issue, holding a product reference, description, unit, quantity and unit
 * value, plus a Total computed from them.
 */
namespace Grassland.Enterprise.Domain
{
    using System.Runtime.Serialization;
    using Grassland.Domain;
    using Grassland.Declarative;

    [DataContract()]
    [AutoDataContract()]
    [AutoNotifyPropertyChanged()]
    public partial class StockIssueLine : GrasslandStandardEntity
    {
        [DataMember()]
        public int? No { get; set; }

        [DataMember()]
        public int? Order { get; set; }

        [DataMember()]
        public string Item { get; set; }

        [DataMember()]
        public int? ProductId { get; set; }

        [DataMember()]
        public Product Product { get; set; }

        [DataMember()]
        public string Description { get; set; }

        [RaiseChanged("Total")]
        [DataMember()]
        public decimal? UnitValue { get; set; }

        [DataMember()]
        public string Unit { get; set; }

        [RaiseChanged("Total")]
        [DataMember()]
        public double? Quantity { get; set; }

        /// <summary>
        /// Total has no setter and no DataMember and is recomputed on every read. Both of its
        /// inputs, UnitValue and Quantity, carry RaiseChanged("Total").
        /// </summary>
        public decimal? Total 
        {
            get
            {
                // If either value is missing the result is null, not zero.
                if (Quantity.HasValue && UnitValue.HasValue)
                {
                    // Converting the double to decimal throws OverflowException for NaN, infinity
                    // or values beyond decimal range; for example, 2.5 times 4.00 gives 10.
                    var quantity = (decimal)Quantity.Value;
                    return quantity * UnitValue.Value;
                }

                return default(decimal?);
            }
        }

        [DataMember()]
        public int StockReceiveId { get; set; }
    }
}
