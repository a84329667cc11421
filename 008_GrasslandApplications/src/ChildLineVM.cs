/*
 * Wraps one child line model for binding; only this class and its subclasses can replace Model.
 */
using Microsoft.Practices.Prism.ViewModel;

using Grassland.Foundation;
using Grassland.Applications;

namespace Grassland.Applications
{
    public class ChildLineVM<T> : NotificationObject
        where T:new()
    {               
        public T Model
        {
            get;
            protected set;
        }

        public ChildLineVM(T line)
        {
            Model = line;
        }
    }
}
