/*
 * An observable collection that keeps a PropertyChanged subscription on every item it holds and
 * forwards those changes through ItemPropertyChanged. Items are watched when added through the
 * constructor or a collection change, and unwatched when removed or cleared.
 */
namespace Grassland.Infrastructure
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;

    /// <summary>
    /// An observable collection that also tells of a property change of any item it holds
    /// (ItemPropertyChanged, the item as sender).
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public ObservableCollectionEx()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> items) : base(items)
        {
            // The base constructor copies the items without raising CollectionChanged, so they are
            // watched here.
            foreach (var item in this) Watch(item, true);
        }

        public event PropertyChangedEventHandler ItemPropertyChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var item in e.OldItems) Watch(item, false);
            if (e.NewItems != null)
                foreach (var item in e.NewItems) Watch(item, true);
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            // A clear raises a reset with no OldItems, so the items are unwatched before the base
            // removes them.
            foreach (var item in this) Watch(item, false);
            base.ClearItems();
        }

        private void Watch(object item, bool watch)
        {
            var notifying = item as INotifyPropertyChanged;
            if (notifying == null) return;
            // Unsubscribing first keeps at most one handler per item; because old items are
            // handled before new ones, a moved item ends up watched.
            notifying.PropertyChanged -= OnItemPropertyChanged;
            if (watch) notifying.PropertyChanged += OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
