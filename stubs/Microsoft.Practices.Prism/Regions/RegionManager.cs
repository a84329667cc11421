// Stand-in for Prism 4: the region manager, which holds regions by name, and its attached
// properties: RegionName on a control makes that control a region (through the adapter mapped to
// the control's type) registered with the nearest RegionManager found up the element tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionCollection : IEnumerable<IRegion>, INotifyCollectionChanged
    {
        /// <summary>The region named <paramref name="regionName"/>; KeyNotFoundException when there is none.</summary>
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager CreateRegionManager();
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, (d, e) => RegionHosts.OnRegionNameSet(d)));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, (d, e) => UpdateRegions()));

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; }

        public IRegionManager CreateRegionManager() => new RegionManager();

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            if (regionTarget == null) throw new ArgumentNullException(nameof(regionTarget));
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            if (regionTarget == null) throw new ArgumentNullException(nameof(regionTarget));
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        /// <summary>Creates the regions named on controls that had no region manager above them so far.</summary>
        public static void UpdateRegions() => RegionHosts.UpdateRegions();

        /// <summary>Gives a view (when it is a WPF element) the region manager of its scope.</summary>
        internal static void AttachToView(object view, IRegionManager manager)
        {
            var element = view as DependencyObject;
            if (element != null) SetRegionManager(element, manager);
        }

        private sealed class RegionCollection : IRegionCollection
        {
            private readonly IRegionManager owner;
            private readonly List<IRegion> regions = new List<IRegion>();

            public RegionCollection(IRegionManager owner)
            {
                this.owner = owner;
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public IRegion this[string regionName]
            {
                get
                {
                    return regions.FirstOrDefault(r => r.Name == regionName)
                        ?? throw new KeyNotFoundException("The region manager does not contain the " + regionName + " region.");
                }
            }

            public void Add(IRegion region)
            {
                if (region == null) throw new ArgumentNullException(nameof(region));
                if (region.Name == null) throw new InvalidOperationException("A region needs a name to be added to a region manager.");
                if (ContainsRegionWithName(region.Name)) throw new ArgumentException("Region with the given name is already registered: " + region.Name);
                regions.Add(region);
                region.RegionManager = owner;
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, region, regions.Count - 1));
            }

            public bool Remove(string regionName)
            {
                int index = regions.FindIndex(r => r.Name == regionName);
                if (index < 0) return false;
                IRegion region = regions[index];
                regions.RemoveAt(index);
                region.RegionManager = null;
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, region, index));
                return true;
            }

            public bool ContainsRegionWithName(string regionName) => regions.Any(r => r.Name == regionName);

            public IEnumerator<IRegion> GetEnumerator() => regions.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    public static class RegionManagerExtensions
    {
        /// <summary>Registers the view type with the region; the region shows it now if it exists, else when it is made.</summary>
        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Type viewType)
        {
            ServiceLocator.Current.GetInstance<IRegionViewRegistry>().RegisterViewWithRegion(regionName, viewType);
            return regionManager;
        }

        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Func<object> getContentDelegate)
        {
            ServiceLocator.Current.GetInstance<IRegionViewRegistry>().RegisterViewWithRegion(regionName, getContentDelegate);
            return regionManager;
        }

        /// <summary>
        /// Navigates the named region to <paramref name="source"/>; the callback gets a failed result
        /// (Result false) when the manager has no such region.
        /// </summary>
        public static void RequestNavigate(this IRegionManager regionManager, string regionName, Uri source, Action<NavigationResult> navigationCallback = null)
        {
            if (regionManager == null) throw new ArgumentNullException(nameof(regionManager));
            if (source == null) throw new ArgumentNullException(nameof(source));
            // A null callback is replaced by one that does nothing. Prism's overload that takes a
            // callback throws ArgumentNullException for null, and only its overloads without a
            // callback supply an empty one.
            navigationCallback = navigationCallback ?? (r => { });
            if (regionManager.Regions.ContainsRegionWithName(regionName))
                regionManager.Regions[regionName].RequestNavigate(source, navigationCallback);
            else
                navigationCallback(new NavigationResult(new NavigationContext(null, source), false));
        }

        public static void RequestNavigate(this IRegionManager regionManager, string regionName, string source, Action<NavigationResult> navigationCallback = null)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            RequestNavigate(regionManager, regionName, new Uri(source, UriKind.RelativeOrAbsolute), navigationCallback);
        }
    }
}
