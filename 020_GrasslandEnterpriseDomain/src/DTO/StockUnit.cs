/*
 * Holds a quantity of one product in a given unit, store and stock state, with two lists of
 * serials. It derives a total value from quantity and unit value, and it implements
 * INotifyPropertyChanged by declaring the event.
 */
using Grassland.Declarative;
using Grassland.Foundation;

using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    public class StockUnit : GrasslandEntity, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public double? Quantity { get; set; }

        [DataMember]
        public decimal? UnitValue { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public int? StoreId { get; set; }

        [DataMember]
        public int? StockStateId { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public List<string> Serials { get; set; }

        [DataMember]
        public List<string> SecondardSerials { get; set; }

        /// <summary>
        /// Returns UnitValue times Quantity, so 2.50 and 4 give 10.00, and returns null when either
        /// is null. The double-to-decimal cast throws OverflowException for NaN, infinity or values
        /// outside the decimal range. Unlike the stored properties, it has no DataMember attribute.
        /// </summary>
        public decimal? Value
        {
            get
            {
                return this.UnitValue != null && this.Quantity != null
                    ? this.UnitValue.Value*(decimal)this.Quantity.Value
                    : (decimal?)null;
            }
        }
    }
}
