// Stand-in for Prism 4: region navigation. Navigating a region to a Uri asks the active views (and
// their DataContexts) that confirm navigation, tells the active ones they are left, has the content
// loader find or make the target view, activates it, records the Uri in the journal and tells the
// view it was navigated to; the callback gets the result. The journal goes back and forward by
// navigating again to recorded Uris.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Microsoft.Practices.Prism.Regions
{
    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IConfirmNavigationRequest : INavigationAware
    {
        /// <summary>Calls <paramref name="continuationCallback"/> with true to let the navigation go on.</summary>
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri)
        {
            NavigationService = navigationService;
            Uri = uri;
            Parameters = uri == null ? new UriQuery() : UriParsingHelper.ParseQuery(uri);
        }

        public IRegionNavigationService NavigationService { get; private set; }

        public Uri Uri { get; private set; }

        /// <summary>The query of the Uri.</summary>
        public UriQuery Parameters { get; private set; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            Context = context;
            Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
        {
            Context = context;
            Error = error;
            Result = false;
        }

        public NavigationContext Context { get; private set; }

        /// <summary>True when the navigation happened, false when it was refused or failed.</summary>
        public bool? Result { get; private set; }

        public Exception Error { get; private set; }
    }

    public interface IRegionNavigationContentLoader
    {
        /// <summary>The view to show for the navigation: one in the region that accepts it, or a new one added to the region.</summary>
        object LoadContent(IRegion region, NavigationContext navigationContext);
    }

    public interface IRegionNavigationService : INavigateAsynchronously
    {
        IRegion Region { get; set; }

        IRegionNavigationJournal Journal { get; }
    }

    public class RegionNavigationService : IRegionNavigationService
    {
        private readonly IServiceLocator serviceLocator;
        private readonly IRegionNavigationContentLoader contentLoader;

        public RegionNavigationService(IServiceLocator serviceLocator, IRegionNavigationContentLoader regionNavigationContentLoader, IRegionNavigationJournal journal)
        {
            this.serviceLocator = serviceLocator ?? throw new ArgumentNullException(nameof(serviceLocator));
            contentLoader = regionNavigationContentLoader ?? throw new ArgumentNullException(nameof(regionNavigationContentLoader));
            Journal = journal ?? throw new ArgumentNullException(nameof(journal));
            Journal.NavigationTarget = this;
        }

        public IRegion Region { get; set; }

        public IRegionNavigationJournal Journal { get; private set; }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            if (navigationCallback == null) throw new ArgumentNullException(nameof(navigationCallback));
            var context = new NavigationContext(this, target);
            try
            {
                if (target == null) throw new ArgumentNullException(nameof(target));
                if (Region == null) throw new InvalidOperationException("The navigation service has no region.");
                object[] activeViews = Region.ActiveViews.ToArray();
                var confirmers = activeViews.SelectMany(ViewHelper.ViewAndDataContext).OfType<IConfirmNavigationRequest>().ToList();
                Confirm(confirmers, 0, context, confirmed =>
                {
                    if (confirmed) Navigate(context, activeViews, navigationCallback);
                    else navigationCallback(new NavigationResult(context, false));
                });
            }
            catch (Exception e)
            {
                navigationCallback(new NavigationResult(context, e));
            }
        }

        private static void Confirm(List<IConfirmNavigationRequest> confirmers, int index, NavigationContext context, Action<bool> done)
        {
            if (index == confirmers.Count) { done(true); return; }
            confirmers[index].ConfirmNavigationRequest(context, ok =>
            {
                if (ok) Confirm(confirmers, index + 1, context, done);
                else done(false);
            });
        }

        private void Navigate(NavigationContext context, object[] activeViews, Action<NavigationResult> navigationCallback)
        {
            try
            {
                foreach (var aware in activeViews.SelectMany(ViewHelper.ViewAndDataContext).OfType<INavigationAware>())
                    aware.OnNavigatedFrom(context);

                object view = contentLoader.LoadContent(Region, context);
                if (!Region.Views.Contains(view)) Region.Add(view);
                Region.Activate(view);

                var entry = serviceLocator.GetInstance<IRegionNavigationJournalEntry>();
                entry.Uri = context.Uri;
                Journal.RecordNavigation(entry);

                foreach (var aware in ViewHelper.ViewAndDataContext(view).OfType<INavigationAware>())
                    aware.OnNavigatedTo(context);
            }
            catch (Exception e)
            {
                navigationCallback(new NavigationResult(context, e));
                return;
            }
            navigationCallback(new NavigationResult(context, true));
        }
    }

    /// <summary>
    /// Takes the target's contract from the Uri path ("OrderV" in "OrderV?id=1"); reuses a view of the
    /// region whose type has that name and that accepts the navigation, else has the service locator
    /// make the view registered under that name and adds it to the region.
    /// </summary>
    public class RegionNavigationContentLoader : IRegionNavigationContentLoader
    {
        private readonly IServiceLocator serviceLocator;

        public RegionNavigationContentLoader(IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator ?? throw new ArgumentNullException(nameof(serviceLocator));
        }

        public object LoadContent(IRegion region, NavigationContext navigationContext)
        {
            if (region == null) throw new ArgumentNullException(nameof(region));
            if (navigationContext == null) throw new ArgumentNullException(nameof(navigationContext));
            string contract = UriParsingHelper.GetAbsolutePath(navigationContext.Uri).TrimStart('/');

            object existing = region.Views.FirstOrDefault(v =>
                (v.GetType().Name == contract || v.GetType().FullName == contract)
                && ViewHelper.ViewAndDataContext(v).OfType<INavigationAware>().All(a => a.IsNavigationTarget(navigationContext)));
            if (existing != null) return existing;

            object view;
            try
            {
                view = serviceLocator.GetInstance<object>(contract);
            }
            catch (ActivationException e)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "Cannot create navigation target '{0}'.", contract), e);
            }
            region.Add(view);
            return view;
        }
    }

    internal static class ViewHelper
    {
        /// <summary>The view, then its DataContext when the view is a WPF element that has one.</summary>
        public static IEnumerable<object> ViewAndDataContext(object view)
        {
            yield return view;
            for (var type = view.GetType(); type != null; type = type.BaseType)
            {
                if (type.FullName == "System.Windows.FrameworkElement")
                {
                    object dataContext = DataContextOf(view);
                    if (dataContext != null) yield return dataContext;
                    yield break;
                }
            }
        }

        // Kept apart so that WPF's FrameworkElement is only loaded for a view that is one.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object DataContextOf(object view) => ((System.Windows.FrameworkElement)view).DataContext;
    }
}
