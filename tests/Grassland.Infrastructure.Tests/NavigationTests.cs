/*
 * Tests GrasslandNavigationService against real Prism regions. A shell RegionManager holds
 * MainRegion and MenuRegion, and a second manager, registered in Unity as "DataActionManager",
 * holds DataRegion and ActionRegion. The view classes record the parameters and modes they are
 * navigated with, so each test can read back what the service asked for. The constructor registers
 * Prism's navigation services and the Unity service locator, puts the DataActionView in
 * MainRegion, and only then builds the service. xUnit constructs the class once per test, so every
 * test starts with empty regions and a fresh event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using Xunit;

namespace Grassland.Infrastructure.Tests
{
    /// <summary>Stands in the main region for the shell's DataActionView (found by its type name).</summary>
    public class DataActionView : INavigationAware
    {
        /// <summary>
        /// Prism asks IsNavigationTarget of each view already in a region on every navigation
        /// there, so this list keeps every request's parameters in order.
        /// </summary>
        public readonly List<UriQuery> Requests = new List<UriQuery>();
        /// <summary>
        /// Set only by the ArrangeView test; OnNavigatedTo forwards to it only when it is not null.
        /// </summary>
        public DataActionVM ViewModel;

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            Requests.Add(navigationContext.Parameters);
            return true;
        }

        public void OnNavigatedTo(NavigationContext navigationContext) => ViewModel?.OnNavigatedTo(navigationContext);

        public void OnNavigatedFrom(NavigationContext navigationContext) { }
    }

    public class OrderListV : INavigationAware
    {
        /// <summary>
        /// Holds the "mode" parameter as text, for example "Select" for DisplayMode.Select.
        /// </summary>
        public string Mode;

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedTo(NavigationContext navigationContext) => Mode = navigationContext.Parameters["mode"];

        public void OnNavigatedFrom(NavigationContext navigationContext) { }
    }

    public class OrderEditV : INavigationAware, IConfirmCloseRequest
    {
        public string Id;
        public bool IsModified { get; set; }
        public int ConfirmRequests;

        /// <summary>
        /// Matching on id makes a repeat request for the same id reuse this view, while a new id
        /// creates another instance.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => navigationContext.Parameters["id"] == Id;

        public void OnNavigatedTo(NavigationContext navigationContext) => Id = navigationContext.Parameters["id"];

        public void OnNavigatedFrom(NavigationContext navigationContext) { }

        /// <summary>
        /// Always refuses and counts the calls, so closing while this view is modified must be
        /// refused, and the test can check that it was asked once.
        /// </summary>
        public bool ConfirmCloseRequest()
        {
            ConfirmRequests++;
            return false;
        }
    }

    /// <summary>
    /// Has no navigation interfaces; it is only placed into MenuRegion as a contextual menu.
    /// </summary>
    public class OrderTabV
    {
    }

    public class NavigationTests
    {
        private readonly UnityContainer container = new UnityContainer();
        private readonly EventAggregator events = new EventAggregator();
        private readonly RegionManager shell = new RegionManager();
        private readonly RegionManager dataAction = new RegionManager();
        private readonly DataActionView dataActionView = new DataActionView();
        private readonly GrasslandNavigationService navigation;

        public NavigationTests()
        {
            container.RegisterInstance<IEventAggregator>(events);
            container.RegisterType<IRegionNavigationService, RegionNavigationService>();
            container.RegisterType<IRegionNavigationContentLoader, RegionNavigationContentLoader>();
            container.RegisterType<IRegionNavigationJournal, RegionNavigationJournal>();
            container.RegisterType<IRegionNavigationJournalEntry, RegionNavigationJournalEntry>();
            var locator = new UnityServiceLocatorAdapter(container);
            container.RegisterInstance<IServiceLocator>(locator);
            // This sets global state, and Prism's region navigation resolves its services and
            // views through ServiceLocator.Current, so each new test instance points it at its own
            // container.
            ServiceLocator.SetLocatorProvider(() => locator);

            shell.Regions.Add(new SingleActiveRegion { Name = "MainRegion" });
            shell.Regions.Add(new Region { Name = "MenuRegion" });
            dataAction.Regions.Add(new SingleActiveRegion { Name = "DataRegion" });
            dataAction.Regions.Add(new SingleActiveRegion { Name = "ActionRegion" });
            // The DataActionView is placed before the service is built, so the service finds it as
            // the main view.
            shell.Regions["MainRegion"].Add(dataActionView);
            // The service reaches DataRegion and ActionRegion through the manager registered under
            // this name, not through the shell.
            container.RegisterInstance<IRegionManager>("DataActionManager", dataAction);

            navigation = new GrasslandNavigationService(container, shell, events);
        }

        /// <summary>
        /// Picks the shell or the data-action manager by region name, so the tests do not need to
        /// know which manager holds a region.
        /// </summary>
        private IRegion Region(string name) => (name == "MainRegion" || name == "MenuRegion" ? shell : dataAction).Regions[name];

        [Fact]
        public void RequestNavigateData_ShowsTheListInTheDataRegionWithItsModeAndOpensTheDataPane()
        {
            navigation.RequestNavigateData(typeof(OrderListV), DisplayMode.Select);

            var list = Assert.IsType<OrderListV>(Region("DataRegion").ActiveViews.Single());
            Assert.Equal("Select", list.Mode);
            // The main view also receives the request, with a "data" parameter whose value is
            // "data", which opens the data pane.
            Assert.Equal("data", dataActionView.Requests.Last()["data"]);
            Assert.Contains(dataActionView, Region("MainRegion").ActiveViews);
        }

        [Fact]
        public void RequestList_InWindowMode_PublishesTheViewForAWindowInsteadOfTheDataRegion()
        {
            object shown = null;
            // Prism keeps weak references to subscribers unless keepSubscriberReferenceAlive is
            // true, so without it the lambda could be collected and never run.
            events.GetEvent<ShowWindowEvent>().Subscribe(v => shown = v, keepSubscriberReferenceAlive: true);

            navigation.RequestList(typeof(OrderListV), DisplayMode.Window);

            // In window mode the list is created, given Mode "Window" and published through
            // ShowWindowEvent, and it never enters DataRegion.
            Assert.Equal("Window", Assert.IsType<OrderListV>(shown).Mode);
            Assert.Empty(Region("DataRegion").Views);
        }

        [Fact]
        public void RequestNavigateAction_OpensOneWorkViewPerItemAndRemoveActionViewClosesIt()
        {
            navigation.RequestNavigateAction(typeof(OrderEditV), new UriQuery { { "id", "1" } });
            navigation.RequestNavigateAction(typeof(OrderEditV), new UriQuery { { "id", "2" } });
            // The third request matches the first view by id, so two views remain, "1" and "2",
            // and "1" is active again.
            navigation.RequestNavigateAction(typeof(OrderEditV), new UriQuery { { "id", "1" } });

            var views = Region("ActionRegion").Views.Cast<OrderEditV>().ToList();
            Assert.Equal(new[] { "1", "2" }, views.Select(v => v.Id));
            Assert.Equal("1", ((OrderEditV)Region("ActionRegion").ActiveViews.Single()).Id);

            // Removing by instance drops only that view, while removing by type drops every
            // remaining view of that type.
            navigation.RemoveActionView(views[0]);
            Assert.Equal("2", ((OrderEditV)Region("ActionRegion").Views.Single()).Id);
            navigation.RemoveActionView(typeof(OrderEditV));
            Assert.Empty(Region("ActionRegion").Views);
        }

        [Fact]
        public void ContextualMenus_AreShownInTheMenuRegionAndRemovedByType()
        {
            navigation.RequestContextualMenu(typeof(OrderTabV), new UriQuery { { "id", "7" } });
            Assert.IsType<OrderTabV>(Region("MenuRegion").Views.Single());

            navigation.RemoveContextualMenu(typeof(OrderTabV));
            Assert.Empty(Region("MenuRegion").Views);
        }

        [Fact]
        public void ArrangeView_AsksTheDataActionViewForTheLayoutAndRaisesPaneViewUpdate()
        {
            dataActionView.ViewModel = new DataActionVM { EventService = events };
            int updates = 0;
            events.GetEvent<PaneViewUpdate>().Subscribe(x => updates++, keepSubscriberReferenceAlive: true);

            navigation.ArrangeView(PaneView.MaxUp);
            navigation.ReleaseNavigateData();

            // ArrangeView sends View=MaxUp and ReleaseNavigateData sends release=release, in that
            // order, and each raises PaneViewUpdate once, hence 2.
            Assert.Equal("MaxUp", dataActionView.Requests[0]["View"]);
            Assert.Equal("release", dataActionView.Requests[1]["release"]);
            Assert.Equal(2, updates);
        }

        [Fact]
        public void CloseApplication_IsRefusedWhileAWorkViewHoldsChanges()
        {
            // With no work views open, closing is allowed.
            Assert.True(navigation.CloseApplication());
            navigation.RequestNavigateAction(typeof(OrderEditV), new UriQuery { { "id", "1" } });
            var edit = (OrderEditV)Region("ActionRegion").Views.Single();
            edit.IsModified = true;

            // Logging off goes through the same check: the modified OrderEditV is asked once,
            // refuses, and the call returns false.
            Assert.False(navigation.LogoffApplication());
            Assert.Equal(1, edit.ConfirmRequests);
        }

        [Fact]
        public void ShellRequests_ArePublishedAsTheEventsTheShellSubscribes()
        {
            DocumentViewData requested = null;
            int toggles = 0;
            events.GetEvent<GrasslandDocumentEvent>().Subscribe(d => requested = d, keepSubscriberReferenceAlive: true);
            events.GetEvent<ToggleFocusViewEvent>().Subscribe(x => toggles++, keepSubscriberReferenceAlive: true);
            var data = new DocumentViewData();

            navigation.RequestDocument(typeof(OrderListV), data);
            navigation.ToggleFocusView();

            Assert.Same(data, requested);
            // The same DocumentViewData instance is published, with TargetType set to the
            // requested view type.
            Assert.Equal(typeof(OrderListV), requested.TargetType);
            Assert.Equal(1, toggles);
        }
    }
}
