/*
 * Declares the ribbon tab view that is contextual to MaterialReturnNote, handing the injected
 * MRNTabVM to the StandardTabV base.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [RibbonContextual(Domain = typeof(MaterialReturnNote))]
    public class MRNTabV : StandardTabV<MRNTabVM>
    {
        public MRNTabV(MRNTabVM vm) : base(vm)
        {
        }
    }
}
