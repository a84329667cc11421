/*
 * Base list view for work order listings, with no additions of its own.
 */
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    public class WorkOrderListV : ListV
    {
        public WorkOrderListV()
            : base()
        {
        }
    }
}
