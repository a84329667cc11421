/*
 * Before the shared base save, flags each substitution of a material as new when its Id is 0 and
 * as modified otherwise. Unlike bill lines, no parent key is set here.
 */
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Services;
using System.Data.Entity;

namespace Grassland.MRP.Services
{
    public class MaterialService : ServiceBase<Material>
    {
        protected override void SubmitCore(IGrasslandDataContext entities, Material model)
        {

            model.Substitutions.ToList().ForEach(x =>
            {
                if (x.Id == 0)
                {
                    x.EntityHandler.MarkAsAdded();
                }
                else
                {
                    x.EntityHandler.MarkAsModified();
                }
            });

            base.SubmitCore(entities, model);
        }
    }
}
