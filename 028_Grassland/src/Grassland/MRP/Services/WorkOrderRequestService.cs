/*
 * Before the base save, sets each line's Order from its No, links each line to the request and
 * marks it added (Id 0) or modified. It then serializes the dynamic data of every line and of the
 * request.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.EnterpriseData;
using Grassland.Services;
using System.Linq;

namespace Grassland.MRP.Services
{
	public class WorkOrderRequestService : ServiceBase<WorkOrderRequest>
	{
		protected override void SubmitCore(Foundation.IGrasslandDataContext entities, WorkOrderRequest model)
		{
			model.WorkOrderRequestLines.OrderBy(x=>x.No).ToList().ForEach(x =>
			{
				x.Order = x.No;
				x.WorkOrderRequestId = model.Id;
				if (x.Id == 0) x.EntityHandler.MarkAsAdded();
				else x.EntityHandler.MarkAsModified();
			});
			model.WorkOrderRequestLines.ToList().ForEach(x=>x.Dynamic.Serialize());
            model.Dynamic.Serialize();
			base.SubmitCore(entities, model);
		}
	}
}
