/*
 * Backs a paged, searchable list of T entities. Refresh builds a filter from the subclass's fixed
 * query plus the selected search template and typed text, asks Controller for the matching count
 * and one page of items, and sets the page and index properties the view binds to. The paging
 * commands change CurrentPage and then call Refresh, and so does any RefreshEvent<T> subscribed in
 * the constructor. The item commands open the new, edit or detail views, delete after a
 * confirmation, or publish confirm and cancel events. Prism navigation sets Mode and NoRelease in
 * IsNavigationTarget and reloads the list in OnNavigatedTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Grassland.Applications.Properties;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Utility = BradaFen.Grassland.Infrastructure.Utility;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Grassland.Applications
{
    /// <summary>
    /// The [Dependency] properties are filled by Unity after the constructor runs, so they are
    /// still null inside it.
    /// </summary>
    public class GrasslandAsyncCollectionVM<T>: GrasslandAsyncCollectionVM ,INavigationAware where T: GrasslandEntity, new()
    {
        [Dependency]
        public IAsyncCollectionService<T> Controller { get; set; }

        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public IRegionNavigationService NavigationContext { get; set; }

        /// <summary>
        /// Setting PageSize here runs its setter, but Controller is not injected yet, so no query
        /// runs until a later Refresh.
        /// </summary>
        public GrasslandAsyncCollectionVM(IEventAggregator eventSevice)
        {
            // Any RefreshEvent<T> publish, such as the one GrasslandEditVM sends after a save,
            // reloads the current page.
            eventSevice.GetEvent<RefreshEvent<T>>().Subscribe(CollectionRefresh);
            CurrentPage = 1;
            PageSize = 20;
        }

        /// <summary>
        /// Item1 = query template in format string form,
        /// Item2 = template name
        /// example 
        /// Item1 = LOWER(CODE) LIKE '%{0}%' 
        /// Item2 = Code
        /// </summary>
        public List<Tuple<string, string>> QueryActions { get; set; }           
        /// <summary>
        /// Lists each template name, with "All" appended last. For example, templates Code and Name
        /// give Code, Name, All. Returns null while QueryActions is unset.
        /// </summary>
        public List<string> Queries
        {
            get
            {
                if (QueryActions == null) {
                    return null;
                }
                var list = QueryActions.Select(x => x.Item2).ToList();
                list.Add("All");
                return list;
            }
        }
        public virtual string SelectedQuery { get; set; }
        

        private void CollectionRefresh(T item)
        {
            Refresh();
        }

        protected string[] includes;
        protected string query;
        private string previousSearchText;
        private IEnumerable<T> items;
        private int pageSize;
        private int totalItem;
        private int currentItemIndex;
        private int lastItemIndex;
        

        public override void Refresh()
        {
            // The subclass's fixed filter, if any, is the base that every search narrows.
            string finalQuery = null;
            if (!string.IsNullOrEmpty(query))
            {
                finalQuery = query;
            }

            // A search applies only when a template is chosen and text was typed; otherwise only
            // the fixed filter is used.
            if (!string.IsNullOrEmpty(SelectedQuery) && !string.IsNullOrEmpty(QueryText))
            {
                // Doubles each apostrophe so typed text cannot end the literal: O'Neil becomes
                // O''Neil.
                var queryText = QueryText.Replace("'", "''");
                // Only a search whose {0} stands inside a quoted literal takes the typed text; the
                // others take a text the list builds itself, such as a date range
                // (BETWEEN DATETIME'...' AND DATETIME'...'), as it is.
                Func<string, bool> quoted = x => x.Substring(0, x.IndexOf("{0}")).Count(c => c == '\'') % 2 == 1;
                if(!string.IsNullOrEmpty(finalQuery))
                {
                    // The parentheses keep the search's OR terms from binding to the fixed filter.
                    // For example, Active=1 becomes (Active=1) AND followed by the search.
                    finalQuery = string.Format("({0}) AND ", finalQuery);
                }
                if (SelectedQuery == "All")
                {
                    // "All" ORs together only the quoted templates and fills each {0} with the
                    // escaped text. For example, two LIKE templates become (A LIKE '%x%' OR B LIKE
                    // '%x%').
                    var sumQuery = "(" + String.Join(" OR ", QueryActions.Select(x => x.Item1).Where(quoted).ToArray()) + ")";
                    finalQuery += string.Format(sumQuery, queryText);
                }
                else
                {
                    // Single throws unless exactly one template has this name, so SelectedQuery
                    // must match one Item2 when it is not "All".
                    var action = QueryActions.Single(x => x.Item2 == SelectedQuery).Item1;
                    // Unquoted templates get the raw QueryText, because the list builds that text
                    // itself.
                    finalQuery += string.Format(action, quoted(action) ? queryText : QueryText);
                }
            }
            // The count uses the same filter as the page query, so TotalPage and the page agree.
            TotalItem = Controller.GetAsyncCollectionCount(finalQuery);
            // Ceiling division: 45 items at 20 per page give (45 + 19) / 20 = 3 pages.
            TotalPage = (TotalItem + PageSize - 1) / PageSize;

            // New search text sends the user back to page 1. This happens after the count but
            // before the fetch, so the offset is computed from page 1.
            if (QueryText != previousSearchText)
            {
                previousSearchText = QueryText;
                CurrentPage = 1;
            }

            if (TotalItem != 0)
            {
                // CurrentPage can be 0 after Last ran while TotalPage was 0.
                if (CurrentPage == 0)
                {
                    CurrentPage = 1;
                }
                // Skips the earlier pages. For example, page 3 at size 20 skips 40 and takes 20.
                Items = Controller.GetAsyncCollection(PageSize * (CurrentPage - 1), PageSize,
                    finalQuery, includes);
                // The indices are one-based for display: page 3 with 5 items returned shows 41 to
                // 45.
                CurrentItemIndex = (CurrentPage - 1)*PageSize + 1;
                LastItemIndex = CurrentItemIndex + Items.Count() - 1;
            }
            else
            {
                // With no matches Items is an empty sequence rather than null, and both indices
                // are 0. CurrentPage is left unchanged.
                Items = Enumerable.Empty<T>();
                LastItemIndex = 0;
                CurrentItemIndex = 0;
            }
        }

        public IEnumerable<T> Items
        {
            get { return items; }
            set
            {
                items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// Changing the size returns to page 1, because the old page number may exceed the new page
        /// count. The refresh only runs once Controller is injected.
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                RaisePropertyChanged(() => PageSize);
                CurrentPage = 1;
                if (Controller != null)
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// The choices offered for PageSize. A new list is built on each read.
        /// </summary>
        public List<int> PageSizes
        {
            get
            {
                return new List<int>()
                    {
                        10, 15, 20, 30, 50, 100, 200, 500
                    };
            }
        }

        public int TotalItem
        {
            get { return totalItem; }
            set
            {
                totalItem = value;
                RaisePropertyChanged(() => TotalItem);
            }
        }

        public int CurrentItemIndex
        {
            get { return currentItemIndex; }
            set
            {
                currentItemIndex = value;
                RaisePropertyChanged(() => CurrentItemIndex);
            }
        }

        public int LastItemIndex
        {
            get { return lastItemIndex; }
            set
            {
                lastItemIndex = value;
                RaisePropertyChanged(() => LastItemIndex);
            }
        }

        /// <summary>
        /// Each command is created on first read and then cached, and the same pattern holds for
        /// every command below.
        /// </summary>
        private DelegateCommand firstCommand;
        public ICommand FirstCommand
        {
            get
            {
                return firstCommand ??
                       (firstCommand = new DelegateCommand(First, CanFirst));
            }
        }

        private void First()
        {
            CurrentPage = 1;
            Refresh();
        }

        private bool CanFirst()
        {
            return CurrentPage != 1;
        }

        private DelegateCommand previousCommand;
        public ICommand PreviousCommand
        {
            get
            {
                return previousCommand ??
                       (previousCommand = new DelegateCommand(Previous, CanPrevious));
            }
        }

        /// <summary>
        /// The guard keeps the page at 1 or more even if the command runs while disabled.
        /// </summary>
        private void Previous()
        {
            if (CurrentPage != 1)
            {
                CurrentPage--;
            }
            Refresh();
        }

        private bool CanPrevious()
        {
            return CurrentPage != 1;
        }

        private DelegateCommand nextCommand;
        public ICommand NextCommand
        {
            get
            {
                return nextCommand ??
                       (nextCommand = new DelegateCommand(Next, CanNext));
            }
        }

        /// <summary>
        /// Stays on the last page, and does not move when there are no pages.
        /// </summary>
        private void Next()
        {
            if (CurrentPage != TotalPage && TotalPage != 0)
            {
                CurrentPage++;
            }
            Refresh();
        }

        private bool CanNext()
        {
            // False when TotalPage is 0, so Next is disabled on an empty list.
            return CurrentPage < TotalPage;
        }

        private DelegateCommand lastCommand;
        public ICommand LastCommand
        {
            get
            {
                return lastCommand ??
                       (lastCommand = new DelegateCommand(Last, CanLast));
            }
        }

        /// <summary>
        /// With no matches TotalPage is 0, so CurrentPage becomes 0. Refresh sets it back to 1 only
        /// once items exist.
        /// </summary>
        private void Last()
        {
            CurrentPage = TotalPage;
            Refresh();
        }

        private bool CanLast()
        {
            return CurrentPage != TotalPage;
        }

        /// <summary>
        /// Refresh is always enabled.
        /// </summary>
        private DelegateCommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                return refreshCommand ??
                       (refreshCommand = new DelegateCommand(Refresh, CanRefresh));
            }
        }

        private bool CanRefresh()
        {
            return true;
        }

        private bool busy;
        /// <summary>
        /// Also raises Rest, which is always the inverse of Busy.
        /// </summary>
        public bool Busy
        {
            get { return busy; }
            set
            {
                busy = value;
                RaisePropertyChanged(() => Busy);
                RaisePropertyChanged(() => Rest);
            }
        }

        public bool Rest
        {
            get { return !Busy; }
        }

        private DisplayMode mode;
        /// <summary>
        /// CanUpdate and CanDoneUpdate depend on Mode, so their bindings are told to re-read.
        /// </summary>
        public DisplayMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                RaisePropertyChanged(() => Mode);
                RaisePropertyChanged(() => CanUpdate);
                RaisePropertyChanged(() => CanDoneUpdate);
            }
        }

        /// <summary>
        /// Subclasses return the view types to open. A null view turns off the matching Viewable,
        /// Editable or Newable flag.
        /// </summary>
        public virtual Type ItemNewView { get { return null; } }
        public virtual Type ItemEditView { get { return null; } }
        public virtual Type ItemDetailView { get { return null; } }

        private string itemName;
        /// <summary>
        /// When no name is set, the display name of T is computed on first read and cached.
        /// </summary>
        public virtual string ItemName {
            get {
                if (string.IsNullOrEmpty(itemName)) {
                    itemName = Declarative.DisplayNameHelper.GetDisplayName(typeof(T));
                }
                return itemName;
            }
            set { itemName = value; }
        }

        public virtual bool Viewable {
            get { return ItemDetailView != null; }
        }

        public virtual bool Editable
        {
            get { return ItemEditView != null; }
        }

        public virtual bool Newable
        {
            get { return ItemNewView != null; }
        }

        public virtual bool Deleteable
        {
            get {
                return true;
            }
        }

		public virtual string ItemIdentifier(T item)
		{
			return Declarative.ItemIdentifierHelper.GetIdentifier(item);
		}

        /// <summary>
        /// For example, ItemName Order gives "Order List".
        /// </summary>
        public string Name 
        {
            get
            {
                return string.Format("{0} List", ItemName);
            }
        }
        
        private IGrasslandSecurityGuard securityGuard;
        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard
        {
            get { return securityGuard; }
            set { securityGuard = value; }
        }

        private DelegateCommand newCommand;
        public ICommand NewCommand
        {
            get
            {
                return newCommand ??
                       (newCommand = new DelegateCommand(New, CanNew));
            }
        }
        /// <summary>
        /// No id is passed, so GrasslandEditVM creates a new record on arrival.
        /// </summary>
        protected virtual void New() {
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            NavigationService.RequestNavigateAction(ItemNewView, query);
        }
        protected virtual bool CanNew()
        {
            return true;
        }

        private DelegateCommand<IList> deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                return deleteCommand ??
                       (deleteCommand = new DelegateCommand<IList>(Delete, CanDelete));
            }
        }
        /// <summary>
        /// Keeps only the selected items of type T. The deletes run in the dialog callback and only
        /// when the user confirms, one at a time, so a failure partway leaves the earlier ones
        /// deleted. If the policy rethrows, an error is shown and Refresh is skipped. Otherwise
        /// Refresh runs after Process returns, whether or not the user confirmed.
        /// </summary>
        protected virtual void Delete(IList items)
        {
            var collection = items.OfType<T>().ToList();
            try
            {
                ExceptionManager.Process(() => {
                    InteractionService.Raise(new Confirmation()
                    {
                        Title = string.Format(Resources.Msgbox_ConfirmDelete_Title, ItemName),
                        Content = string.Format(Resources.Msgbox_ConfirmDelete_Content, 
                        Utility.ListBuilder.BuildList(x => ItemIdentifier(x), collection as IList<T>))
                    }, (cf) => {
                        if ((cf as Confirmation).Confirmed) {
                            collection.ForEach(x => Controller.Delete(x));
                            InteractionService.Success(string.Format(Resources.Ntfcn_Delete_Content,
                                Utility.ListBuilder.BuildList(x => ItemIdentifier(x), collection as IList<T>)), 
                                string.Format(Resources.Ntfcn_Delete_Title, ItemName));                            
                        }
                    });                       
                }, "GrasslandPolicy");
            }
            catch
            {
                InteractionService.Error(string.Format(Resources.Ntfcn_ErrorCreateUpdateDelete_Content,
                    Utility.ListBuilder.BuildList(x => ItemIdentifier(x), collection as IList<T>)),
                                Resources.Ntfcn_ErrorCreateUpdateDelete_Title);
                return;
            }
            Refresh();
        }
        protected virtual bool CanDelete(IList items)
        {
            // A null or empty selection disables Delete.
            return items != null && items.Count> 0;
        }

        private DelegateCommand<T> editCommand;
        public ICommand EditCommand
        {
            get
            {
                return editCommand ??
                       (editCommand = new DelegateCommand<T>(Edit, CanEdit));
            }
        }
        /// <summary>
        /// Items without IId are ignored. The Id goes out as "id", which the edit screen uses to
        /// load the record.
        /// </summary>
        protected virtual void Edit(T item) {
            if (item is IId) {
                UriQuery query = new UriQuery();
                query.Add("id", (item as IId).Id.ToString());
                NavigationService.RequestNavigateAction(ItemEditView, query);
            }
        }
        protected virtual bool CanEdit(T item) {
            return item != null ? true : false;
        }

        private DelegateCommand<T> viewCommand;
        public ICommand ViewCommand
        {
            get
            {
                return viewCommand ??
                       (viewCommand = new DelegateCommand<T>(View, CanView));
            }
        }
        protected virtual void View(T item) {
            if (item == null) {
                return;
            }
            if (item is IId) {
                UriQuery query = new UriQuery();
                query.Add("id", (item as IId).Id.ToString());
                NavigationService.RequestNavigateAction(ItemDetailView, query);
            }
        }
        private bool CanView(T item) {
            return true;
        }

        private DelegateCommand<T> selectCommand;
        public ICommand SelectCommand
        {
            get
            {
                return selectCommand ??
                       (selectCommand = new DelegateCommand<T>(SelectItem));
            }
        }
        /// <summary>
        /// Empty hook for subclasses; SelectCommand has no enable check.
        /// </summary>
        protected virtual void SelectItem(T item) {

        }

        private DelegateCommand<T> confirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                return confirmCommand ??
                       (confirmCommand = new DelegateCommand<T>(Confirm, CanConfirm));
            }
        }
        /// <summary>
        /// Subscribers of ItemConfirmEvent&lt;T&gt; receive the chosen item. Navigation data is
        /// released unless the list was opened with release=no.
        /// </summary>
        protected virtual void Confirm(T item) {
            EventService.GetEvent<ItemConfirmEvent<T>>().Publish(item);
            if (!NoRelease)
            {
                NavigationService.ReleaseNavigateData();
            }
        }
        protected virtual bool CanConfirm(T item) {
            return item != null ? true : false;
        }

        private DelegateCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ??
                       (cancelCommand = new DelegateCommand(Cancel, CanCancel));
            }
        }
        protected virtual void Cancel()
        {
            // T is a class, so subscribers receive null to mean nothing was chosen.
            EventService.GetEvent<ItemCancelEvent<T>>().Publish(default(T));
            if (!NoRelease)
            {
                NavigationService.ReleaseNavigateData();
            }
        }
        protected virtual bool CanCancel()
        {
            return true;
        }

        /// <summary>
        /// Set on each navigation request by IsNavigationTarget.
        /// </summary>
        private bool NoRelease 
        {
            get;
            set;
        }

        /// <summary>
        /// Always returns true, so Prism reuses this instance. Each request still updates Mode and
        /// NoRelease. Enum.Parse throws when "mode" is not a DisplayMode name.
        /// </summary>
        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext.NavigationService;
            string mode = navigationContext.Parameters["mode"];
            if (mode != null) {
                Mode = (DisplayMode)Enum.Parse(typeof(DisplayMode), mode);
            }
            string release = navigationContext.Parameters["release"];
            // Only the exact value "no" keeps navigation data after confirm or cancel.
            if (release != null && release == "no")
            {
                NoRelease = true;
            }
            else
            {
                NoRelease = false;
            }

            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Reloads on every arrival, so the list reflects changes made elsewhere.
        /// </summary>
        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext.NavigationService;
            Refresh();
        }

        private DelegateCommand backCommand;
        public ICommand BackCommand
        {
            get
            {
                return backCommand ??
                       (backCommand = new DelegateCommand(Back, CanBack));
            }
        }
        /// <summary>
        /// Callers must check CanBack first, because it is the only place NavigationContext is
        /// tested for null.
        /// </summary>
        private void Back()
        {
            if (NavigationContext.Journal.CanGoBack)
            {
                NavigationContext.Journal.GoBack();
            }
        }
        private bool CanBack()
        {
            return NavigationContext != null && NavigationContext.Journal.CanGoBack;
        }

        private DelegateCommand forwardCommand;
        public ICommand ForwardCommand
        {
            get
            {
                return forwardCommand ??
                       (forwardCommand = new DelegateCommand(Forward, CanForward));
            }
        }
        private void Forward()
        {
            if (NavigationContext.Journal.CanGoForward)
            {
                NavigationContext.Journal.GoForward();
            }
        }
        private bool CanForward()
        {
            return NavigationContext != null && NavigationContext.Journal.CanGoForward;
        }

        private DelegateCommand updateCommand;
        public ICommand UpdateCommand
        {
            get
            {
                return updateCommand ??
                       (updateCommand = new DelegateCommand(Update, () => CanUpdate));
            }
        }
        /// <summary>
        /// Switching to Edit makes CanUpdate false and CanDoneUpdate true.
        /// </summary>
        private void Update()
        {
            Mode = DisplayMode.Edit;
        }
        /// <summary>
        /// Reading this while not in Edit records the current Mode in previousState, and DoneUpdate
        /// returns to that mode. For example, from View, reading CanUpdate stores View, Update sets
        /// Edit, and DoneUpdate restores View. If it is never read, previousState stays at the
        /// enum's default.
        /// </summary>
        public bool CanUpdate
        {
            get
            {
                if (Mode != DisplayMode.Edit)
                {
                    previousState = Mode;
                    return true;
                }

                return false;

            }
        }
        private DisplayMode previousState;

        private DelegateCommand doneUpdateCommand;
        public ICommand DoneUpdateCommand
        {
            get
            {
                return doneUpdateCommand ??
                       (doneUpdateCommand = new DelegateCommand(DoneUpdate, () => CanDoneUpdate));
            }
        }
        /// <summary>
        /// Returns to the mode recorded by the last read of CanUpdate.
        /// </summary>
        private void DoneUpdate()
        {
            Mode = previousState;
        }
        public bool CanDoneUpdate
        {
            get
            {
                if (Mode == DisplayMode.Edit)
                {
                    return true;
                }

                return false;

            }
        }
    }
}
