// Stand-in for Prism 4: the region view registry (views registered for a region name, made when
// the region asks for them) and the region behaviours: the behaviour factory makes, for each
// region an adapter builds, one behaviour per registered key. AutoPopulateRegionBehavior fills a
// region with the views registered for its name, then and whenever one is registered later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    public class ViewRegisteredEventArgs : EventArgs
    {
        public ViewRegisteredEventArgs(string regionName, Func<object> getViewDelegate)
        {
            RegionName = regionName;
            GetView = getViewDelegate;
        }

        public string RegionName { get; private set; }

        public Func<object> GetView { get; private set; }
    }

    public interface IRegionViewRegistry
    {
        event EventHandler<ViewRegisteredEventArgs> ContentRegistered;

        /// <summary>New views, one from each registration for the region.</summary>
        IEnumerable<object> GetContents(string regionName);

        void RegisterViewWithRegion(string regionName, Type viewType);

        void RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);
    }

    public class RegionViewRegistry : IRegionViewRegistry
    {
        private readonly IServiceLocator locator;
        private readonly List<KeyValuePair<string, Func<object>>> registrations = new List<KeyValuePair<string, Func<object>>>();

        public RegionViewRegistry(IServiceLocator locator)
        {
            this.locator = locator;
        }

        /// <summary>
        /// Subscribers are held strongly here, and an exception from one reaches the caller as is;
        /// Prism 4 keeps them as weak delegates and wraps such a failure in a
        /// ViewRegistrationException.
        /// </summary>
        public event EventHandler<ViewRegisteredEventArgs> ContentRegistered;

        public IEnumerable<object> GetContents(string regionName)
        {
            return registrations.Where(r => r.Key == regionName).ToList().Select(r => r.Value()).ToList();
        }

        public void RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (viewType == null) throw new ArgumentNullException(nameof(viewType));
            RegisterViewWithRegion(regionName, () => CreateInstance(viewType));
        }

        public void RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            if (getContentDelegate == null) throw new ArgumentNullException(nameof(getContentDelegate));
            registrations.Add(new KeyValuePair<string, Func<object>>(regionName, getContentDelegate));
            ContentRegistered?.Invoke(this, new ViewRegisteredEventArgs(regionName, getContentDelegate));
        }

        protected virtual object CreateInstance(Type type) => locator.GetInstance(type);
    }

    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        IRegionBehavior CreateFromKey(string key);
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly IServiceLocator serviceLocator;
        private readonly Dictionary<string, Type> behaviors = new Dictionary<string, Type>();

        public RegionBehaviorFactory(IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
        }

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
                throw new ArgumentException(behaviorType + " is no IRegionBehavior.", nameof(behaviorType));
            if (!behaviors.ContainsKey(behaviorKey)) behaviors.Add(behaviorKey, behaviorType);
        }

        public IRegionBehavior CreateFromKey(string key)
        {
            Type type;
            if (!behaviors.TryGetValue(key, out type)) throw new ArgumentException("No region behaviour is registered as '" + key + "'.", nameof(key));
            return (IRegionBehavior)serviceLocator.GetInstance(type);
        }

        public IEnumerator<string> GetEnumerator() => behaviors.Keys.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class AutoPopulateRegionBehavior : IRegionBehavior
    {
        public const string BehaviorKey = "AutoPopulate";

        private readonly IRegionViewRegistry regionViewRegistry;

        public AutoPopulateRegionBehavior(IRegionViewRegistry regionViewRegistry)
        {
            this.regionViewRegistry = regionViewRegistry;
        }

        public IRegion Region { get; set; }

        /// <summary>
        /// Region.Name is read at once, so a region that has no name yet gets nothing, whereas
        /// Prism waits for the name to be set before populating; no base class checks here that
        /// Region is set or that Attach runs only once.
        /// </summary>
        public void Attach()
        {
            foreach (var view in regionViewRegistry.GetContents(Region.Name))
                if (!Region.Views.Contains(view)) Region.Add(view);
            regionViewRegistry.ContentRegistered += (s, e) =>
            {
                if (e.RegionName == Region.Name) Region.Add(e.GetView());
            };
        }
    }
}
