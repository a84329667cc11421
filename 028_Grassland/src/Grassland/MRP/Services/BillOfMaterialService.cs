/*
 * Prepares a bill of materials for the shared base save: lines are tied to the bill and flagged
 * for insert or update, and all dynamic property bags are serialized first.
 */
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Services;
using Grassland.Foundation;
using System.Data.Entity;

namespace Grassland.MRP.Services
{
    public class BillOfMaterialService : ServiceBase<BillOfMaterial>
    {
        protected override void SubmitCore(IGrasslandDataContext entities, BillOfMaterial model)
        {
            model.BillOfMaterialLines.ToList().ForEach(x =>
            {
                x.BillOfMaterialId = model.Id;

                // Id 0 marks a line that was never stored, so it is inserted; any other Id is
                // updated.
                if (x.Id == 0)
                {
                    x.EntityHandler.MarkAsAdded();
                }
                else
                {
                    x.EntityHandler.MarkAsModified();
                }
            });

            model.BillOfMaterialLines.ToList().ForEach(x =>
            {
                x.Dynamic.Serialize();
            });

            model.Dynamic.Serialize();

            base.SubmitCore(entities, model);
        }
    }
}
