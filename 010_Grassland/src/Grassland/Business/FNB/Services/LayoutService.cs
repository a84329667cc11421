/*
 * Persists a Layout together with its order points: before the base submit, each point is tied to
 * the layout's Id and flagged for insert or update.
 */
using Grassland.Business.FNB.Domains;
using Grassland.Foundation;
using Grassland.Services;
using System.Linq;

namespace Grassland.Business.FNB.Services
{
    public class LayoutService : ServiceBase<Layout>
    {
        protected override void SubmitCore(IGrasslandDataContext entities, Layout model)
        {
            model.OrderPoints.ToList().ForEach(x=> {
                x.LayoutId = model.Id;
                // An Id of 0 means the point was never saved.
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
