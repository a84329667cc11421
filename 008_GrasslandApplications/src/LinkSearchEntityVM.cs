/*
 * Abstract base for link search view models: look up by query text or by id.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace Grassland.Applications
{
    public abstract class LinkSearchEntityVM : NotificationObject
    {
        public abstract void Find(string query);

        public abstract void FindById(string id);
    }
}
