/*
 * View model for branch selection that exposes one BranchSearchVM, which Unity fills in by
 * property injection after construction.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;

namespace GarbeZo.Applications
{
    public class BranchSelectionVM : NotificationObject
    {
        [Dependency]
        public BranchSearchVM BranchSearch { get; set; }

    }
}
