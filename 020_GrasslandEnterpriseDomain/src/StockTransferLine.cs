/*
 * Holds one line of a stock transfer, tied to its parent by the non-nullable StockTransferId, with
 * a product reference and a quantity priced by a unit value.
 */
using Grassland.Domain;
using Grassland.Declarative;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract,
    AutoNotifyPropertyChanged]
    public partial class StockTransferLine : GrasslandStandardEntity
    {
        [DataMember]
        public int? No { get; set; }

        [DataMember]
        public int? Order { get; set; }

        [DataMember]
        public string Item { get; set; }

        [DataMember]
        public int? ProductId { get; set; }

        [DataMember]
        public Product Product { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        [RaiseChanged("Total")]
        public decimal? UnitValue { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        [RaiseChanged("Total")]
        public double? Quantity { get; set; }

        [DataMember]
        public int StockTransferId { get; set; }

        /// <summary>
        /// Computed as Quantity times UnitValue, or null if either is missing; for example,
        /// Quantity 2.5 and UnitValue 4.00 give 10.00. The double is cast to decimal first, and
        /// that cast throws for NaN, infinity or values outside decimal's range.
        /// </summary>
        public decimal? Total
        {
            get
            {
                if(Quantity == null || UnitValue == null)
                {
                    return null;
                }
                return (decimal)this.Quantity.Value * (decimal)this.UnitValue;
            }
        }
    }
}
