/*
 * Plain data holder pairing a query model detail with a name and filter text.
 */
using Grassland.Foundation.DTO;

namespace Grassland.Applications
{
    public class TopBarFilter
    {
        public QueryModelDetail Model { get; set; }
        public string Name { get; set; }
        public string Filter { get; set; }

    }
}
