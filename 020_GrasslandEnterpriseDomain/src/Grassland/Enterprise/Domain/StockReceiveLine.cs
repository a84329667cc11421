/*
 * One line of a stock receive, holding product, description, unit, quantity and unit value, with a
 * computed Total. The line can also raise an Extension change notice on request.
 */
namespace Grassland.Enterprise.Domain
{
    using System.Runtime.Serialization;
    using Grassland.Domain;
    using Grassland.Declarative;

    [DataContract()]
    [AutoDataContract()]
    [AutoNotifyPropertyChanged()]
    public partial class StockReceiveLine : GrasslandStandardEntity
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
        /// Read-only and without DataMember, Total is derived on each read; its inputs UnitValue
        /// and Quantity are marked RaiseChanged("Total").
        /// </summary>
        public decimal? Total
        {
            get
            {
                // A missing quantity or unit value yields null instead of zero.
                if (Quantity.HasValue && UnitValue.HasValue)
                {
                    // An explicit double-to-decimal cast throws OverflowException on NaN, infinity
                    // or out-of-range values; 3 units at 1.50 gives 4.5.
                    var quantity = (decimal)Quantity.Value;
                    return quantity * UnitValue.Value;
                }

                return default(decimal?);
            }
        }

        /// <summary>
        /// Lets a caller raise a change notice for "Extension" on demand, since no property setter
        /// here raises it.
        /// </summary>
        public void RaiseExtensionChanges()
        {
            OnPropertyChanged("Extension");
        }

        /// <summary>
        /// Non-nullable, so a new line holds 0 until a parent id is assigned.
        /// </summary>
        [DataMember()]
        public int StockReceiveId { get; set; }
    }
}
