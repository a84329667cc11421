/*
 * Tests the view models of Grassland.Applications: the paginator's page turning and page-size
 * resets, an order edit screen's validation, its save, and its yes-to-save-changes path when the
 * save fails, a menu with an entry hidden by a permission flag, and ribbon groups built from
 * attributed action methods. xUnit builds a new ApplicationsTests for each test, so the event
 * aggregator and in-memory order service start empty every time. Tests that build menus or action
 * view models call Shell.Container first because the ServiceLocator provider is global, and one
 * test replaces it with a provider that throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Interaction;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.Applications.Tests
{
    /// <summary>
    /// Concrete edit view model for Order; Answer hands RequestCloseProcess a ResponseRequest with
    /// the given result, so a test can reply to the save-changes prompt without any dialog.
    /// </summary>
    public class OrderEditVM : GrasslandEditVM<Order>
    {
        /// <summary>Goes on as the save-changes prompt's answer does.</summary>
        public void Answer(bool? result) => RequestCloseProcess(new ResponseRequest { Result = result });
    }

    /// <summary>
    /// Opened records which menu action ran, so the test can see what each selected entry did.
    /// </summary>
    public class OrderMenuVM : MenuItemVM
    {
        public readonly List<string> Opened = new List<string>();

        public OrderMenuVM(bool mayCreate)
        {
            // mayCreate decides whether "New Order" is hidden, and SetMenuActionWithName passes
            // the entry's name to its action, which is why the test finds "OrderReport" in Opened.
            SetMenuAction("View Orders", () => Opened.Add("list"))
                .SetMenuAction("New Order", () => Opened.Add("new"), mayCreate)
                .SetMenuSeparator()
                .SetMenuActionWithName("Order Report", Opened.Add);
        }
    }

    /// <summary>
    /// The three attributed private methods are what the ribbon groups are built from; the test
    /// expects approve and close under "Status" and print under "Document".
    /// </summary>
    public class OrderActionVM : ActionVM
    {
        public bool Approved;
        /// <summary>
        /// Left false, so the test expects the Approve action to be built but not visible.
        /// </summary>
        public bool ShowApprove { get; set; }
        /// <summary>
        /// The commands do nothing; the test only checks that the Approve action carries this very
        /// instance.
        /// </summary>
        public System.Windows.Input.ICommand ApproveCommand { get; } = new Grassland.Infrastructure.DelegateCommand(() => { });
        public System.Windows.Input.ICommand PrintCommand { get; } = new Grassland.Infrastructure.DelegateCommand(() => { });
        public System.Windows.Input.ICommand CloseCommand { get; } = new Grassland.Infrastructure.DelegateCommand(() => { });

        [GrasslandActionTab(GroupName = "Status", LargeImage = "approve.png")]
        private void approve() { }

        [GrasslandActionTab(GroupName = "Document", LargeImage = "print.png")]
        private void print() { }

        [GrasslandActionTab(GroupName = "Status", LargeImage = "close.png")]
        private void close() { }
    }

    public class ApplicationsTests
    {
        private readonly EventAggregator events = new EventAggregator();
        private readonly OrderService service = new OrderService();

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds, and returns the last read, which may
        /// still be null; callers rely on the asserts that follow.
        /// </summary>
        private static T WaitFor<T>(Func<T> read) where T : class
        {
            for (var i = 0; i < 100 && read() == null; i++) Thread.Sleep(50);
            return read();
        }

        // ListVM<T> itself does not load under Mono (SetColumn takes a WPF Binding and its top bar
        // holds an AutoComplete), so its paging is reached through its Paginator.
        [Fact]
        public void Paginator_WovenGoToPageCommandTurnsThePageAndAsksForItsItems_APageSizeChangeGoesBackToPageOne()
        {
            // 45 items at 20 per page make 3 pages, and page 3 starts at item 2 × 20 + 1 = 41 and
            // ends at 45.
            var pager = new PaginationVM { PageSize = 20, TotalItems = 45 };
            var reloads = 0;
            pager.PageUpdated += () => reloads++;

            pager.GoToPageCommand.Execute(3);

            Assert.Equal(3, pager.CurrentPage);
            Assert.Equal(1, reloads);
            Assert.Equal(3, pager.TotalPage);
            Assert.Equal(41, pager.CurrentItemIndex);
            Assert.Equal(45, pager.LastItemIndex);

            // At 50 per page all 45 items fit on one page, so the pager drops back to page 1,
            // reloads a second time and shows no pagination.
            pager.PageSize = 50;

            Assert.Equal(1, pager.CurrentPage);
            Assert.Equal(2, reloads);
            Assert.False(pager.HasPagination);
        }

        [Fact]
        public void Paginator_TheAllPageSizeShowsOnePage_AndTheNextSizeReloadsFromPageOne()
        {
            var pager = new PaginationVM { TotalItems = 45 };
            var reloads = 0;
            pager.PageUpdated += () => reloads++;

            // A page size of 0 means all items: one page whose last item is the 45th.
            pager.PageSize = 0;
            Assert.Equal(1, pager.TotalPage);
            Assert.False(pager.HasPagination);
            Assert.Equal(45, pager.LastItemIndex);

            // Moving to page 2 and then picking size 20 must land on page 1, with two reloads
            // counted over these steps.
            pager.CurrentPage = 2;
            pager.PageSize = 20;
            Assert.Equal(2, reloads);
            Assert.Equal(1, pager.CurrentPage);
        }

        [Fact]
        public void EditVM_RefusesAnInvalidOrderAndSavesAValidOneThroughItsService()
        {
            var saved = new List<Order>();
            // Held strongly so the saved-order subscription lasts for the whole test.
            events.GetEvent<RefreshEvent<Order>>().Subscribe(saved.Add, keepSubscriberReferenceAlive: true);
            var toasts = Shell.Toasts(events);
            var edit = new OrderEditVM
            {
                Service = service,
                ValidationService = new ValidatorFactory(),
                EventService = events,
                InteractionService = Shell.Interaction(events),
                ExceptionManager = new ExceptionManager()
            };
            // A relative Uri with no id leaves the screen editing a new order.
            edit.OnNavigatedTo(new NavigationContext(null, new Uri("OrderEditV", UriKind.Relative)));

            Assert.True(edit.IsNew);
            Assert.False(edit.SaveCommand.CanExecute(null));

            // Name is [Required], so filling it is what makes the order both modified and valid
            // enough to save.
            edit.Model.Name = "Bolts";
            Assert.True(edit.IsModified);
            Assert.True(edit.SaveCommand.CanExecute(null));
            // Continuations the save posts back run here on the test thread.
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            edit.SaveCommand.Execute(null);
            WaitFor(() => saved.FirstOrDefault());

            Assert.Equal("Bolts", service.Orders.Single().Name);
            // The in-memory service gives the first order Id 0 + 1 = 1.
            Assert.Equal(1, edit.Model.Id);
            Assert.Same(edit.Model, saved.Single());
            Assert.Equal("Record Created", toasts.Single().Title);
            Assert.False(edit.IsModified);
        }

        [Fact]
        public void EditVM_AYesToSaveChangesWhoseSaveFailsKeepsTheScreenOpenAndItsChanges()
        {
            var toasts = Shell.Toasts(events);
            // The action region is registered under "DataActionManager" so the navigation service
            // can find the screen; the test later checks the screen is still in it.
            var actions = new Region { Name = GrasslandNavigationService.ActionRegion };
            var dataAction = new RegionManager();
            dataAction.Regions.Add(actions);
            var container = new UnityContainer().RegisterInstance<IRegionManager>("DataActionManager", dataAction);
            // The message boxes belong to a UI thread that does not run here: they are held.
            var ui = new HeldContext();
            SynchronizationContext.SetSynchronizationContext(ui);
            // The interaction service is built while HeldContext is current, and ui.Held is later
            // expected to be non-empty, so its message boxes are kept rather than shown.
            var interaction = Shell.Interaction(events);
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            var edit = new OrderEditVM
            {
                Service = new RefusingOrderService(),
                ValidationService = new ValidatorFactory(),
                EventService = events,
                InteractionService = interaction,
                ExceptionManager = new ExceptionManager(),
                NavigationService = new GrasslandNavigationService(container, new RegionManager(), events)
            };
            edit.OnNavigatedTo(new NavigationContext(null, new Uri("OrderEditV", UriKind.Relative)));
            actions.Add(edit);
            edit.Model.Name = "Bolts";

            // A yes to saving the changes, against a service whose Submit always throws.
            edit.Answer(true);
            WaitFor(() => edit.IsBusy ? null : "done");

            // With the save failed there is no "Record Created" toast, the changes stay and the
            // screen stays in its region.
            Assert.Empty(toasts);
            Assert.True(edit.IsModified);
            Assert.Contains(edit, actions.Views);
            Assert.NotEmpty(ui.Held);
        }

        [Fact]
        public void MenuItemVM_HidesAnEntryTheUserHasNoRightToAndRunsTheChosenEntry()
        {
            Shell.Container();
            var granted = new OrderMenuVM(mayCreate: true);
            var denied = new OrderMenuVM(mayCreate: false);

            // Names lose their spaces, and the separator's name is empty.
            Assert.Equal(new[] { "ViewOrders", "NewOrder", "", "OrderReport" }, denied.Items.Select(x => x.Name));
            Assert.False(granted.Items[1].Hide);
            Assert.True(denied.Items[1].Hide);

            granted.SelectMenuCommand.Execute(granted.Items[1]);
            granted.SelectMenuCommand.Execute(granted.Items[3]);
            // Selecting the separator runs nothing, so only "new" and "OrderReport" are recorded.
            granted.SelectMenuCommand.Execute(granted.Items[2]);
            Assert.Equal(new[] { "new", "OrderReport" }, granted.Opened);
        }

        [Fact]
        public void ActionVM_BuildsOneRibbonGroupPerGroupNameFromItsActionTabMethods()
        {
            Shell.Container();
            var vm = new OrderActionVM();

            Assert.Equal(new[] { "Status", "Document" }, vm.ActionGroups.Select(x => x.Header));
            var status = vm.ActionGroups[0].Actions;
            Assert.Equal(new[] { "Approve", "Close" }, status.Select(x => x.Name));
            Assert.Same(vm.ApproveCommand, status[0].Command);
            Assert.Equal("approve.png", status[0].LargeImage);
            // Approve has a ShowApprove property (false here); Close has none and always shows.
            Assert.False(status[0].Visible);
            Assert.True(status[1].Visible);
        }

        [Fact]
        public void ActionVM_WithoutTheExtensionRegistryBuildsNoGroupsButStillConstructs()
        {
            // Every ServiceLocator look-up now throws; the action view model must still construct,
            // with no groups.
            ServiceLocator.SetLocatorProvider(() => throw new InvalidOperationException("no locator"));

            var vm = new OrderActionVM();

            Assert.Empty(vm.ActionGroups);
        }
    }
}
