/*
 * Report row splitting a vendor's payable amount into six age buckets, without serialization
 * attributes.
 */
namespace Grassland.Enterprise.Domain.DTO 
{

    public class PayableAgingReportItem 
    {

        public string VendorName { get; set; }

        public decimal BelowThirty { get; set; }

        public decimal Sixty { get; set; }

        public decimal Ninety { get; set; }

        public decimal HundredTweenty { get; set; }

        public decimal HundredFifty { get; set; }

        public decimal AboveHundredFifty { get; set; }

        /// <summary>
        /// Sums all six buckets: 100, 50, 0, 0, 0 and 25 give 175.
        /// </summary>
        public decimal Total { get { return BelowThirty + Sixty + Ninety + HundredTweenty + HundredFifty + AboveHundredFifty; } }

    }
}
