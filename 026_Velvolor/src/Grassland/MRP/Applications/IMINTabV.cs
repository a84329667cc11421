/*
 * Ribbon tab view tied by attribute to the indirect material issue note domain type; it passes its
 * injected view model to the standard tab base.
 */
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Applications;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [RibbonContextualAttribute(Domain = typeof(IndirectMaterialIssueNote))]
    public class IMINTabV : StandardTabV<IMINTabVM>
    {
        public IMINTabV(IMINTabVM vm) : base(vm)
        {
        }
    }
}
