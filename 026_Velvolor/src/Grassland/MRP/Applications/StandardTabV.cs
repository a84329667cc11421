using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// The older contextual ribbon tab (XxxTabV): 008's ActionV, whose groups and buttons come from
    /// the ActionGroups of the tab's own view model.
    /// </summary>
    public class StandardTabV<T> : ActionV
    {
        public StandardTabV(T vm)
        {
            this.DataContext = vm;
        }
    }
}
