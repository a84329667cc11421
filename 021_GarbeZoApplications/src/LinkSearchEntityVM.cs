using Grassland.Foundation;
using System;
using System.Linq;

namespace Grassland.Applications
{
    /// <summary>
    /// Link search for one entity type: a code typed into the linked text box is looked up with
    /// QueryFormat, and the single match is reported through Found, otherwise NotFound. Subclasses
    /// name the views of the entity, by type or, where the type is null, by view name.
    /// </summary>
    public abstract class LinkSearchEntityVM<T> : LinkSearchEntityVM where T : GrasslandEntity, new()
    {
        [Dependency]
        public IServiceBase<T> Service { get; set; }

        public event Action<T> Found;

        public event Action NotFound;

        /// <summary>
        /// Filter for the typed text, e.g. "it.ItemCode = '{0}'".
        /// </summary>
        public string QueryFormat { get; set; }

        protected string newView;
        protected string editView;
        protected string collectionView;

        public abstract Type ItemNewView { get; }
        public abstract Type ItemView { get; }
        public abstract Type CollectionView { get; }
        public abstract Type ItemEditView { get; }

        public override void Find(string query)
        {
            var items = Service.GetCollection(string.Format(QueryFormat, (query ?? string.Empty).Replace("'", "''"))).Take(2).ToList();
            report(items.Count == 1 ? items[0] : null);
        }

        public override void FindById(string id)
        {
            report(Service.GetItem(id));
        }

        void report(T item)
        {
            if (item != null)
                Found?.Invoke(item);
            else
                NotFound?.Invoke();
        }
    }
}
