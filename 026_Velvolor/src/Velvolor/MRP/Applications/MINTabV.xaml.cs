using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;
using Velvolor.Applications;

namespace Velvolor.MRP.Applications
{
    /// <summary>
    /// Ties this tab to the indirect material issue note domain type for contextual ribbon display.
    /// </summary>
    [RibbonContextualAttribute(Domain = typeof(IndirectMaterialIssueNote))]
    public class IMINTabV : StandardTabV<IMINTabVM>
    {
        public IMINTabV(IMINTabVM vm) : base(vm)
        {
        }
    }
}
