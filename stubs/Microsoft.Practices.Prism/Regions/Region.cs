// Stand-in for Prism 4: regions. A region holds views (any objects) and marks some of them active;
// Views and ActiveViews raise CollectionChanged so the control that shows the region (through its
// adapter) follows. SingleActiveRegion keeps at most one view active, AllActiveRegion all of them.
// Nothing here touches WPF unless a view is a WPF element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface INavigateAsynchronously
    {
        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);
    }

    public interface IRegion : INavigateAsynchronously
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        /// <summary>The manager the region is registered with.</summary>
        IRegionManager RegionManager { get; set; }

        IRegionNavigationService NavigationService { get; set; }

        IRegionManager Add(object view);

        /// <summary>
        /// Adds <paramref name="view"/>; with <paramref name="createRegionManagerScope"/> the view gets
        /// a region manager of its own (returned), which the regions inside it register with.
        /// </summary>
        IRegionManager Add(object view, string viewName, bool createRegionManagerScope);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        object GetView(string viewName);
    }

    internal sealed class ViewsCollection : IViewsCollection
    {
        private readonly List<object> items = new List<object>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object value) => items.Contains(value);

        internal void Add(object view)
        {
            // Views keep the order they were added in here, while Prism's region sorts them by its
            // SortComparison, which by default uses the ViewSortHint attribute.
            items.Add(view);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, view, items.Count - 1));
        }

        internal void Remove(object view)
        {
            int index = items.IndexOf(view);
            items.RemoveAt(index);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, view, index));
        }

        public IEnumerator<object> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Region : IRegion
    {
        private readonly ViewsCollection views = new ViewsCollection();
        private readonly ViewsCollection activeViews = new ViewsCollection();
        private readonly Dictionary<object, string> viewNames = new Dictionary<object, string>();
        private string name;
        private IRegionNavigationService navigationService;

        public string Name
        {
            get { return name; }
            set
            {
                if (name != null && name != value) throw new InvalidOperationException("The region's name is already set to '" + name + "'.");
                name = value;
            }
        }

        public virtual IViewsCollection Views => views;

        public virtual IViewsCollection ActiveViews => activeViews;

        public IRegionManager RegionManager { get; set; }

        /// <summary>Taken from the service locator when first asked for, and bound to this region.</summary>
        public IRegionNavigationService NavigationService
        {
            get
            {
                if (navigationService == null)
                {
                    navigationService = ServiceLocator.Current.GetInstance<IRegionNavigationService>();
                    navigationService.Region = this;
                }
                return navigationService;
            }
            set { navigationService = value; }
        }

        public IRegionManager Add(object view) => Add(view, null, false);

        public virtual IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            if (views.Contains(view)) throw new InvalidOperationException("The view is already in region '" + Name + "'.");
            if (viewName != null && viewNames.ContainsValue(viewName))
                throw new InvalidOperationException("Region '" + Name + "' already holds a view named '" + viewName + "'.");

            IRegionManager manager = RegionManager;
            if (createRegionManagerScope)
            {
                manager = RegionManager?.CreateRegionManager() ?? new RegionManager();
                Regions.RegionManager.AttachToView(view, manager);
            }
            if (viewName != null) viewNames[view] = viewName;
            views.Add(view);
            return manager;
        }

        public virtual void Remove(object view)
        {
            CheckInRegion(view);
            if (activeViews.Contains(view)) activeViews.Remove(view);
            viewNames.Remove(view);
            // The view keeps its RegionManager attached property here, while Prism clears that
            // property when it points to this region's manager.
            views.Remove(view);
        }

        public virtual void Activate(object view)
        {
            CheckInRegion(view);
            if (!activeViews.Contains(view)) activeViews.Add(view);
        }

        public virtual void Deactivate(object view)
        {
            CheckInRegion(view);
            if (activeViews.Contains(view)) activeViews.Remove(view);
        }

        /// <summary>
        /// An unknown, null or empty name gives null here, while Prism's GetView throws
        /// ArgumentException for a null or empty name.
        /// </summary>
        public object GetView(string viewName) => viewNames.FirstOrDefault(p => p.Value == viewName).Key;

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            NavigationService.RequestNavigate(target, navigationCallback);
        }

        private void CheckInRegion(object view)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            if (!views.Contains(view)) throw new ArgumentException("The view is not in region '" + Name + "'.", nameof(view));
        }
    }

    /// <summary>A region with at most one active view: activating one deactivates the other.</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (var active in ActiveViews.Where(v => v != view).ToList()) Deactivate(active);
            base.Activate(view);
        }
    }

    /// <summary>A region whose views are all active.</summary>
    public class AllActiveRegion : Region
    {
        public override IViewsCollection ActiveViews => Views;

        public override void Deactivate(object view)
        {
            throw new InvalidOperationException("Views of an AllActiveRegion cannot be deactivated.");
        }
    }
}
