/*
 * Base view model that holds one model object of type T, set at construction; derived classes may
 * replace it.
 */
namespace Grassland.MRP.Applications
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;

    public class ChildLineVM<T> : NotificationObject where T:new()
    {
        public T Model { get; protected set; }

        public ChildLineVM(T line)
        {
            this.Model = line;
        }
    }
}
