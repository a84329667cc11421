using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Searches work orders by document id for picking one on a return note or a work sheet, as
    /// BOMSearchVM does for bills.
    /// </summary>
    public class WorkOrderSearch : GrasslandEntitySearchVM<WorkOrder>
    {
        public WorkOrderSearch()
            : base(typeof(WorkOrderListV), null, typeof(WorkOrderEditV))
        {
        }

        protected override void query(string item)
        {
            if (!string.IsNullOrEmpty(item))
            {
                var result = Service.Query(new QueryModel() { PageSize = 5, Type = "Document.DocumentId", SearchText = item });
                QueryCollection = result.List;
            }
        }
    }
}
