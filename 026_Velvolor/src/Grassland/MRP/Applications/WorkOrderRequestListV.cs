/*
 * Base list view for work order requests, with no additions of its own.
 */
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    public class WorkOrderRequestListV : ListV
    {
        public WorkOrderRequestListV()
            : base()
        {
        }
    }
}
