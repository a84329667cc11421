/*
 * Declares the ribbon contextual tab view for material issue notes, which only hands its injected
 * MINTabVM to StandardTabV.
 */
namespace Grassland.MRP.Applications
{
    using Grassland.Applications;
    using Grassland.Enterprise.Domain;
    using Grassland.Infrastructure;
    using Grassland.Declarative;

    [RibbonContextual(Domain = typeof(MaterialIssueNote))]
    public class MINTabV : StandardTabV<MINTabVM>
    {
        public MINTabV(MINTabVM vm) : base(vm) { }
    }
}
