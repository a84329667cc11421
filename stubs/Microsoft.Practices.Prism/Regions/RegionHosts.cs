// Stand-in for Prism 4: how a control named as a region by RegionManager.RegionName becomes one.
// The control's region adapter (from RegionAdapterMappings) builds the region, which is registered
// with the first RegionManager attached to the control or to an element above it. A control with
// no such manager yet waits until one is attached, UpdateRegions is called, or it is loaded. A
// control made again (a rebuilt view) replaces the region its predecessor registered by that name.
// WPF only: nothing here runs unless a RegionName is set on an element.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Microsoft.Practices.Prism.Regions
{
    internal static class RegionHosts
    {
        private static readonly DependencyProperty CreatedRegionProperty = DependencyProperty.RegisterAttached(
            "CreatedRegion", typeof(IRegion), typeof(RegionHosts), new PropertyMetadata(null));

        private static readonly List<WeakReference> waiting = new List<WeakReference>();

        public static void OnRegionNameSet(DependencyObject target)
        {
            if (TryCreateRegion(target)) return;
            waiting.Add(new WeakReference(target));
            var element = target as FrameworkElement;
            if (element != null) element.Loaded += (s, e) => UpdateRegions();
        }

        public static void UpdateRegions()
        {
            foreach (var reference in waiting.ToArray())
            {
                var target = reference.Target as DependencyObject;
                if (target == null || TryCreateRegion(target)) waiting.Remove(reference);
            }
        }

        private static bool TryCreateRegion(DependencyObject target)
        {
            string regionName = RegionManager.GetRegionName(target);
            if (string.IsNullOrEmpty(regionName) || target.GetValue(CreatedRegionProperty) != null) return true;
            IRegionManager manager = FindRegionManager(target);
            if (manager == null) return false;

            IRegionAdapter adapter = ServiceLocator.Current.GetInstance<RegionAdapterMappings>().GetMapping(target.GetType());
            IRegion region = adapter.Initialize(target, regionName);
            target.SetValue(CreatedRegionProperty, region);
            manager.Regions.Remove(regionName);
            manager.Regions.Add(region);
            return true;
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (var current = element; current != null; current = Parent(current))
            {
                var manager = RegionManager.GetRegionManager(current);
                if (manager != null) return manager;
            }
            return null;
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            return LogicalTreeHelper.GetParent(element)
                ?? (element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : null);
        }
    }
}
