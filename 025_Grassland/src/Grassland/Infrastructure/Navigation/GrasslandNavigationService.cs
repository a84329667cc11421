namespace Grassland.Infrastructure.Navigation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Grassland.Foundation;
    using Grassland.Infrastructure.Event;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;

    /// <summary>
    /// Navigation of the client over the shell's regions: "MainRegion" (which holds the
    /// DataActionView), "MenuRegion" (the ribbon, for contextual menus) and the two regions of the
    /// DataActionView, "DataRegion" (lists) and "ActionRegion" (work views), whose scoped region
    /// manager the core module registers as "DataActionManager". A view is navigated to by its type
    /// name; the type is registered with the container under that name first, so the region's
    /// content loader can resolve it. The pane layout is asked of the DataActionView through its
    /// navigation parameters ("View", "data", "release").
    /// </summary>
    public class GrasslandNavigationService
    {
        public const string MainRegion = "MainRegion";
        public const string MenuRegion = "MenuRegion";
        public const string DataRegion = "DataRegion";
        public const string ActionRegion = "ActionRegion";

        private readonly IUnityContainer container;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventService;

        public GrasslandNavigationService(IUnityContainer container, IRegionManager regionManager, IEventAggregator eventService)
        {
            this.container = container;
            this.regionManager = regionManager;
            this.eventService = eventService;
        }

        /// <summary>The region manager of the DataActionView (its data and action regions).</summary>
        public IRegionManager DataActionManager => container.Resolve<IRegionManager>("DataActionManager");

        #region Data and action panes

        public void RequestNavigateData(Type view, DisplayMode? mode = null, UriQuery query = null)
        {
            RequestNavigateData(Register(view), mode, query);
        }

        /// <summary>
        /// Shows the view in the data pane (or, in Window mode, in a window of its own) with the
        /// mode as the "mode" parameter, and opens the data pane when it is collapsed.
        /// </summary>
        public void RequestNavigateData(string view, DisplayMode? mode = null, UriQuery query = null)
        {
            var parameters = With(query, "mode", mode?.ToString());
            if (mode == DisplayMode.Window)
            {
                ShowInWindow(view, parameters);
                return;
            }
            DataActionManager.Regions[DataRegion].RequestNavigate(ToUri(view, parameters), r => { });
            ArrangeMain(With(null, "data", "data"));
        }

        /// <summary>Opens a list, in the data pane or, in Window mode, in a window.</summary>
        public void RequestList(Type view, DisplayMode displayMode = DisplayMode.View, UriQuery query = null)
        {
            RequestNavigateData(view, displayMode, query);
        }

        /// <summary>Collapses the data pane (unless the DataActionVM is locked).</summary>
        public void ReleaseNavigateData()
        {
            ArrangeMain(With(null, "release", "release"));
        }

        public void RemoveDataView(object item)
        {
            Remove(DataActionManager.Regions[DataRegion], item);
        }

        /// <summary>Shows the view in the action (work) pane.</summary>
        public void RequestNavigateAction(Type view, UriQuery query = null)
        {
            RequestNavigateAction(Register(view), query);
        }

        /// <summary>Shows the view registered under that name in the action pane.</summary>
        public void RequestNavigateAction(string view, UriQuery query = null)
        {
            DataActionManager.Regions[ActionRegion].RequestNavigate(ToUri(view, query), r => { });
            ArrangeMain(null);
        }

        /// <summary>Shows the view in the action pane and gives that pane the whole space.</summary>
        public void RequestWork(Type view, UriQuery query = null)
        {
            RequestNavigateAction(view, query);
            ArrangeView(PaneView.MaxUp);
        }

        /// <summary>Removes the view (given as itself, its DataContext or its type) from the action pane.</summary>
        public void RemoveActionView(object item)
        {
            Remove(DataActionManager.Regions[ActionRegion], item);
        }

        public void CloseWork(object item)
        {
            RemoveActionView(item);
        }

        /// <summary>Takes the view out of the action pane and shows it in a window of its own.</summary>
        public void OpenExternal(object item)
        {
            foreach (var view in Remove(DataActionManager.Regions[ActionRegion], item))
                eventService.GetEvent<ShowWindowEvent>().Publish(view);
        }

        /// <summary>Lays the data and action panes out as asked.</summary>
        public void ArrangeView(PaneView view)
        {
            ArrangeMain(With(null, "View", view.ToString()));
        }

        /// <summary>The panes can be arranged once the data and the action pane both show a view.</summary>
        public bool CanArrangeView()
        {
            if (!container.IsRegistered<IRegionManager>("DataActionManager")) return false;
            var regions = DataActionManager.Regions;
            return regions.ContainsRegionWithName(DataRegion) && regions[DataRegion].Views.Any()
                && regions.ContainsRegionWithName(ActionRegion) && regions[ActionRegion].Views.Any();
        }

        #endregion

        #region Main region, menus and shell

        /// <summary>Shows the view in the main region in place of the data/action panes.</summary>
        public void RequestNavigate(Type view, UriQuery query = null)
        {
            regionManager.Regions[MainRegion].RequestNavigate(ToUri(Register(view), query), r => { });
        }

        /// <summary>
        /// Removes the view of that type (with none, the active view other than the DataActionView)
        /// from the main region; the DataActionView is shown again.
        /// </summary>
        public void RemoveView(Type view = null)
        {
            var main = regionManager.Regions[MainRegion];
            var views = main.Views.Where(v => view == null
                ? main.ActiveViews.Contains(v) && v.GetType().Name != nameof(DataActionView)
                : v.GetType() == view).ToList();
            views.ForEach(main.Remove);
            var dataAction = main.Views.FirstOrDefault(v => v.GetType().Name == nameof(DataActionView));
            if (dataAction != null) main.Activate(dataAction);
        }

        /// <summary>Shows the contextual menu (ribbon tab) view in the menu region.</summary>
        public void RequestContextualMenu(Type view, UriQuery query = null)
        {
            regionManager.Regions[MenuRegion].RequestNavigate(ToUri(Register(view), query), r => { });
        }

        public void RemoveContextualMenu(Type view)
        {
            Remove(regionManager.Regions[MenuRegion], view);
        }

        /// <summary>Has the document generated for the type (a generator, or the data type) and shown.</summary>
        public void RequestDocument(Type type, DocumentViewData data)
        {
            data.TargetType = type;
            eventService.GetEvent<GrasslandDocumentEvent>().Publish(data);
        }

        /// <summary>Forgets the back and forward history of the panes and the main region.</summary>
        public void ClearHistory()
        {
            var regions = new List<IRegion> { regionManager.Regions[MainRegion] };
            if (container.IsRegistered<IRegionManager>("DataActionManager"))
                regions.AddRange(DataActionManager.Regions);
            regions.ForEach(r => r.NavigationService.Journal.Clear());
        }

        /// <summary>
        /// True when no open work holds unsaved changes; otherwise the first modified work is asked
        /// to confirm its closing, and the log-off waits.
        /// </summary>
        public bool LogoffApplication()
        {
            return ConfirmCloseAll();
        }

        /// <summary>True when the application may close (no open work holds unsaved changes).</summary>
        public bool CloseApplication()
        {
            return ConfirmCloseAll();
        }

        public void ToggleFocusView()
        {
            eventService.GetEvent<ToggleFocusViewEvent>().Publish(null);
        }

        #endregion

        #region Helpers

        private bool ConfirmCloseAll()
        {
            if (!container.IsRegistered<IRegionManager>("DataActionManager")) return true;
            var modified = DataActionManager.Regions[ActionRegion].Views
                .SelectMany(ViewAndDataContext)
                .OfType<IConfirmCloseRequest>()
                .FirstOrDefault(x => x.IsModified);
            if (modified == null) return true;
            modified.ConfirmCloseRequest();
            return false;
        }

        /// <summary>Brings the DataActionView forward in the main region with the given layout parameters.</summary>
        private void ArrangeMain(UriQuery parameters)
        {
            regionManager.Regions[MainRegion].RequestNavigate(ToUri(nameof(DataActionView), parameters), r => { });
        }

        /// <summary>
        /// The view type to show for <paramref name="view"/> (after the shell's NavigationInterceptor),
        /// registered with the container under its name; returns that name.
        /// </summary>
        private string Register(Type view)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            var target = container.Resolve<NavigationInterceptor>().GetOverride(view);
            if (!container.IsRegistered(typeof(object), target.Name))
                container.RegisterType(typeof(object), target, target.Name);
            return target.Name;
        }

        private void ShowInWindow(string view, UriQuery parameters)
        {
            var content = container.Resolve<object>(view);
            var context = new NavigationContext(null, ToUri(view, parameters));
            foreach (var aware in ViewAndDataContext(content).OfType<INavigationAware>())
                aware.OnNavigatedTo(context);
            eventService.GetEvent<ShowWindowEvent>().Publish(content);
        }

        /// <summary>Removes the views that are the item, have it as DataContext, or are of the item's type.</summary>
        private static List<object> Remove(IRegion region, object item)
        {
            var views = region.Views.Where(v => v == item || (item is Type && v.GetType() == (Type)item)
                || (item != null && DataContextOf(v) == item)).ToList();
            views.ForEach(region.Remove);
            return views;
        }

        private static Uri ToUri(string view, UriQuery query)
        {
            return new Uri(view + (query == null ? string.Empty : query.ToString()), UriKind.Relative);
        }

        private static UriQuery With(UriQuery query, string name, string value)
        {
            var result = new UriQuery();
            if (query != null)
                foreach (var entry in query) result.Add(entry.Key, entry.Value);
            if (value != null) result.Add(name, value);
            return result;
        }

        private static IEnumerable<object> ViewAndDataContext(object view)
        {
            yield return view;
            var dataContext = DataContextOf(view);
            if (dataContext != null) yield return dataContext;
        }

        /// <summary>The view's DataContext when it is a WPF element; WPF is touched only for such a view.</summary>
        private static object DataContextOf(object view)
        {
            for (var type = view.GetType(); type != null; type = type.BaseType)
                if (type.FullName == "System.Windows.FrameworkElement") return FrameworkDataContext(view);
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object FrameworkDataContext(object view) => ((System.Windows.FrameworkElement)view).DataContext;

        #endregion
    }
}
