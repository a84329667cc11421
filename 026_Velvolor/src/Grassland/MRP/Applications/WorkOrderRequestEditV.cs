using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// The form of one work order request: a WorkV, paired with WorkOrderRequestEditVM by name.
    /// </summary>
    public class WorkOrderRequestEditV : WorkV
    {
    }
}
