/*
 * Exposes constant read-only summary values: count 18, sum 1800, average 180, item name "Invoice".
 */
namespace Grassland.Applications
{
    public class CollectionSummaryBarVSample
    {

        public int Count { get { return 18; } }

        public decimal? Sum { get { return 1800; } }

        public decimal? Average { get { return 180; } }

        public string ItemName { get { return "Invoice"; } }

        public CollectionSummaryBarVSample() { }
    }
}
