// Stand-in for Prism 4: region adapters, which make a region of a control (build the region and
// keep the control showing its views), and RegionAdapterMappings, which picks the adapter for a
// control type (or the nearest base type that has one).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; set; }

        /// <summary>Builds the region, lets the control follow it, then attaches the behaviours (which may add views).</summary>
        public IRegion Initialize(T regionTarget, string regionName)
        {
            if (regionTarget == null) throw new ArgumentNullException(nameof(regionTarget));
            if (regionName == null) throw new ArgumentNullException(nameof(regionName));
            IRegion region = CreateRegion();
            region.Name = regionName;
            Adapt(region, regionTarget);
            AttachBehaviors(region, regionTarget);
            AttachDefaultBehaviors(region, regionTarget);
            return region;
        }

        IRegion IRegionAdapter.Initialize(object regionTarget, string regionName)
        {
            var target = regionTarget as T;
            if (target == null)
                throw new InvalidOperationException("Adapter " + GetType().Name + " cannot adapt " + (regionTarget?.GetType().Name ?? "null") + "; it needs a " + typeof(T).Name + ".");
            return Initialize(target, regionName);
        }

        protected virtual void AttachBehaviors(IRegion region, T regionTarget) { }

        /// <summary>Attaches one behaviour for each key registered with the region behaviour factory.</summary>
        protected virtual void AttachDefaultBehaviors(IRegion region, T regionTarget)
        {
            if (RegionBehaviorFactory == null) return;
            foreach (string key in RegionBehaviorFactory.ToList())
            {
                IRegionBehavior behavior = RegionBehaviorFactory.CreateFromKey(key);
                behavior.Region = region;
                behavior.Attach();
            }
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (controlType == null) throw new ArgumentNullException(nameof(controlType));
            if (mappings.ContainsKey(controlType)) throw new InvalidOperationException("A region adapter is already mapped to " + controlType.Name + ".");
            mappings.Add(controlType, adapter);
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                IRegionAdapter adapter;
                if (mappings.TryGetValue(type, out adapter)) return adapter;
            }
            throw new KeyNotFoundException("No region adapter is mapped to " + controlType.Name + " or its base types.");
        }
    }

    /// <summary>Shows the region's active view (one at a time) as the ContentControl's Content.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            if (regionTarget.Content != null || BindingOperations.GetBinding(regionTarget, ContentControl.ContentProperty) != null)
                throw new InvalidOperationException("The ContentControl of region '" + region.Name + "' already has content.");
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            // The first view added to a region with no active view is shown.
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any()) region.Activate(e.NewItems[0]);
            };
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>Shows every view of the region as an item of the ItemsControl.</summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            if (regionTarget.ItemsSource != null)
                throw new InvalidOperationException("The ItemsControl of region '" + region.Name + "' already has an ItemsSource.");
            // Items written in XAML become views of the region.
            var items = regionTarget.Items.Cast<object>().ToList();
            regionTarget.Items.Clear();
            foreach (var item in items) region.Add(item);
            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion() => new AllActiveRegion();
    }

    /// <summary>Shows the region's views as the Selector's items; the selected item is the active view.</summary>
    public class SelectorRegionAdapter : RegionAdapterBase<Selector>
    {
        public SelectorRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

        protected override void Adapt(IRegion region, Selector regionTarget)
        {
            if (regionTarget.ItemsSource != null)
                throw new InvalidOperationException("The Selector of region '" + region.Name + "' already has an ItemsSource.");
            var items = regionTarget.Items.Cast<object>().ToList();
            regionTarget.Items.Clear();
            foreach (var item in items) region.Add(item);
            regionTarget.ItemsSource = region.Views;

            regionTarget.SelectionChanged += (s, e) =>
            {
                // Selection changes of selectors inside the views bubble up here too.
                if (e.OriginalSource != regionTarget) return;
                foreach (var item in e.RemovedItems)
                    if (region.Views.Contains(item) && region.ActiveViews.Contains(item)) region.Deactivate(item);
                foreach (var item in e.AddedItems)
                    if (region.Views.Contains(item) && !region.ActiveViews.Contains(item)) region.Activate(item);
            };
            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    regionTarget.SelectedItem = e.NewItems[e.NewItems.Count - 1];
                else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Contains(regionTarget.SelectedItem))
                    regionTarget.SelectedItem = null;
            };
        }

        protected override IRegion CreateRegion() => new Region();
    }
}
