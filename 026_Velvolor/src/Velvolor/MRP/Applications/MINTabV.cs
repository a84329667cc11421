namespace Velvolor.MRP.Applications
{
    using Velvolor.Applications;
    using Velvolor.Enterprise.Domain;
    using Velvolor.Infrastructure;

    /// <summary>
    /// Binds this tab to MaterialIssueNote as a contextual ribbon tab.
    /// </summary>
    [RibbonContextual(Domain = typeof(MaterialIssueNote))]
    public class MINTabV : StandardTabV<MINTabVM>
    {
        public MINTabV(MINTabVM vm) : base(vm) { }
    }
}
