/*
 * Saves purchase requisitions. Before the base submit, each line is linked to its requisition and
 * marked added or modified depending on whether its Id is 0. Archive is set when the status is
 * Purchased, Approved or Closed.
 */
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using System.Linq;

namespace GarbeZo.Services
{
    public class PurchaseRequisitionService : GarbeZoService<PurchaseRequisition>
    {
        protected override void SubmitCore(IGrasslandDataContext entities, PurchaseRequisition model)
        {
            model.Lines.ToList().ForEach(x =>
            {
                x.PurchaseRequisitionId = model.Id;
                if (x.Id == 0)
                {
                    x.EntityHandler.MarkAsAdded();
                }
                else
                {
                    x.EntityHandler.MarkAsModified();
                }
            });
            // Archive is only ever set to true here. A requisition moved to any other status keeps
            // whatever Archive flag it already had.
            if (model.Status == PurchaseRequisitionStatus.Purchased || model.Status == PurchaseRequisitionStatus.Approved || model.Status == PurchaseRequisitionStatus.Closed)
            {
                model.Archive = true;
            }

            base.SubmitCore(entities, model);
        }
    }
}
