using Grassland.Foundation;

namespace Grassland.Applications
{
    /// <summary>
    /// The view model of an older ribbon tab (XxxTabV) over one T record: it is ActionVM&lt;T&gt;
    /// (the record loaded from "id", SaveOperation, the services). The flag some tabs pass is
    /// accepted as they pass it; nothing in the code reads it.
    /// </summary>
    public class GrasslandMenuVM<T> : ActionVM<T> where T : GrasslandEntity, new()
    {
        public GrasslandMenuVM()
        {
        }

        public GrasslandMenuVM(bool flag)
            : this()
        {
        }
    }
}
