/*
 * An observable collection that ignores an item it already holds, and that empties itself by
 * removing its items one at a time.
 */
namespace Grassland.Domain
{
    using Grassland.Declarative;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Collections.ObjectModel;
    using Newtonsoft.Json;

    [CollectionDataContract]
    public class TrackableCollection<T> : ObservableCollection<T>
    {
        public TrackableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public TrackableCollection()
        {
        }

        protected override void ClearItems()
        {
            // The items are copied first, because removing them while enumerating this collection
            // itself would throw. Removing them one by one raises a notification for each removed
            // item rather than a single reset.
            var list = new List<T>(this);
            list.ForEach(t => this.Remove(t));
        }

        protected override void InsertItem(int index, T item)
        {
            // Contains uses default equality, so adding an item that is already present is
            // silently skipped and the count stays the same.
            if (!this.Contains(item))
            {
                base.InsertItem(index, item);
            }
        }
    }
}
