using Grassland.Foundation;
using System;
using System.Linq;

namespace Grassland.Applications
{
    /// <summary>
    /// Link search for one entity type: the typed code is looked up with QueryFormat (or the id
    /// with FindById); a single match is reported through Found, anything else through NotFound.
    /// Subclasses name the entity's views; a null view hides that link.
    /// </summary>
    public abstract class LinkSearchEntityVM<T> : LinkSearchEntityVM where T : GrasslandEntity, new()
    {
        [Dependency]
        public IServiceBase<T> Service { get; set; }

        public event Action<T> Found;

        public event Action NotFound;

        /// <summary>
        /// Filter for the typed text, e.g. "it.Document.DocumentId = '{0}'".
        /// </summary>
        public string QueryFormat { get; set; }

        /// <summary>
        /// View names that subclasses set where their view types are null.
        /// </summary>
        protected string newView;
        protected string editView;
        protected string collectionView;

        public abstract Type ItemNewView { get; }
        public abstract Type ItemView { get; }
        public abstract Type CollectionView { get; }
        public abstract Type ItemEditView { get; }

        public override void Find(string query)
        {
            var items = this.Service.GetCollection(string.Format(this.QueryFormat, (query ?? string.Empty).Replace("'", "''"))).Take(2).ToList();
            this.report(items.Count == 1 ? items[0] : null);
        }

        public override void FindById(string id)
        {
            this.report(this.Service.GetItem(id));
        }

        private void report(T item)
        {
            if (item != null)
                this.Found?.Invoke(item);
            else
                this.NotFound?.Invoke();
        }
    }
}
