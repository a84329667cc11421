/*
 * A change-notifying row for a stock take that holds product identity, expected versus counted
 * quantity, unit cost, remark and serial.
 */
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoNotifyPropertyChanged]
    public class StockTakeModel
    {
        public int ProductId { get; set; }

        public string ItemCode { get; set; }

        public string Name { get; set; }

        public double? ExpectedQuantity { get; set; }

        public double? ActualQuantity { get; set; }

        public decimal? UnitCost { get; set; }

        public string Remark { get; set; }

        public string Serial { get; set; }

        /// <summary>
        /// This is the only property here marked StockTakeIgnore.
        /// </summary>
        [StockTakeIgnore]
        public bool SerialTracking { get; set; }
    }
}
