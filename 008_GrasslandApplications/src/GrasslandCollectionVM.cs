/*
 * Generic list view model for Prism regions: it loads entities of type T through an injected
 * ICollectionService from a query string and include paths, and exposes commands to create, view,
 * edit, delete, select and confirm items. When a synchronization context exists, loading runs on a
 * background task and the continuation raises Items and CollectionChanged back on that context.
 * The DisplayMode set by the "mode" navigation parameter decides whether DecideCommand confirms,
 * edits or views an item. Confirm and Cancel publish events for whoever opened the list, then
 * release navigation data unless "release=no" was passed.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.Unity;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Domain;
using Grassland.Infrastructure.Utility;
using BradaFen.Grassland.Infrastructure.Utility;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications.Properties;

namespace Grassland.Applications
{
    /// <summary>
    /// Non-generic base that lets views hold filter state and listen for reloads without knowing
    /// the item type.
    /// </summary>
    public class GrasslandCollectionVM : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        /// <summary>
        /// Item predicate for the view's filtering; the generic subclass sets it to its search
        /// method.
        /// </summary>
        public Predicate<object> Filter { get; set; }

        public string FilterText { get; set; }
        public virtual List<string> Filters { get; set; }
        public virtual string SelectedFilter { get; set; }

        /// <summary>
        /// No-op here; the generic subclass overrides it to reload the items.
        /// </summary>
        public virtual void Refresh()
        { }

        /// <summary>
        /// Raised after each reload finishes, and once on navigation before the reload starts.
        /// </summary>
        public event Action CollectionChanged;

        protected virtual void OnCollectionChanged()
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged();
            }
        }

        public GrasslandCollectionVM()
        {
        }
    }
    /// <summary>
    /// Generic list view model; T needs a parameterless constructor because Cancel and subclasses
    /// can create or default items.
    /// </summary>
    public class GrasslandCollectionVM<T> : GrasslandCollectionVM, INavigationAware
        where T : GrasslandEntity, new()
    {
        #region Service references

        /// <summary>
        /// Unity fills properties marked Dependency after construction, so none of them can be used
        /// inside the constructor.
        /// </summary>
        [Dependency]
        public ICollectionService<T> Controller { get; set; }

        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        /// <summary>
        /// Set on IsNavigationTarget and OnNavigatedTo; Back and Forward read its journal.
        /// </summary>
        public IRegionNavigationService NavigationContext { get; set; }

        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        #endregion

        #region  Defined members and properties

        private IEnumerable<T> items;
        public IEnumerable<T> Items
        {
            // Loads lazily on first read, using the current query and includes.
            get {
                if (this.items == null)
                {
                    this.items = Controller.GetCollection(query, includes);
                }
                // When a filter is set, each read wraps the stored sequence in another Where and
                // stores it back.
                if (filter != null)
                {
                    items = items.Where(filter);
                }

                return items;
            }
            set {
                items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        private DisplayMode mode;
        public DisplayMode Mode
        {
            get { return mode; }
            // Besides notifying Mode, it notifies CanUpdate and CanDoneUpdate and re-queries both
            // commands, since their enablement depends on the mode.
            set
            {
                mode = value;
                RaisePropertyChanged(() => Mode);
                RaisePropertyChanged(() => CanUpdate);
                RaisePropertyChanged(() => CanDoneUpdate);
                // The commands are created lazily, so they may still be null when Mode is first
                // set.
                if (updateCommand != null)
                {
                    updateCommand.RaiseCanExecuteChanged();
                }
                if (doneUpdateCommand != null)
                {
                    doneUpdateCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Query text passed to GetCollection; subclasses set it before calling Refresh.
        /// </summary>
        protected string query;
        /// <summary>
        /// Extra in-memory predicate applied after loading.
        /// </summary>
        protected Func<T, bool> filter;
        /// <summary>
        /// Include paths passed to GetCollection with the query.
        /// </summary>
        protected string[] includes;

        public GrasslandCollectionVM(IEventAggregator eventSevice)
        {
            // Any RefreshEvent<T> publication reloads this list through CollectionRefresh.
            eventSevice.GetEvent<Infrastructure.Event.RefreshEvent<T>>().Subscribe(CollectionRefresh);
            this.Filter = search;
        }

        #endregion

        #region Portray of T

        /// <summary>
        /// Each view type is null here; subclasses return a type to turn on the matching Newable,
        /// Editable or Viewable flag.
        /// </summary>
        public virtual Type ItemNewView
        {
            get { return null; }
        }

        public virtual Type ItemEditView
        {
            get { return null; }
        }

        public virtual Type ItemDetailView
        {
            get { return null; }
        }

        public virtual bool Viewable
        {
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

        /// <summary>
        /// Deletion is allowed by default; subclasses can override.
        /// </summary>
        public virtual bool Deleteable
        {
            get { return true; }
        }

        private string itemName;
        public virtual string ItemName
        {
            get {
                // Falls back to the display name derived from T the first time it is read without
                // an explicit value.
                if (string.IsNullOrEmpty(itemName))
                {
                    this.itemName = DisplayNameHelper.GetDisplayName(typeof(T));
                }
                return itemName;
            }
            set { itemName = value; }
        }

        public virtual string ItemIdentifier(T item)
        {
            return ItemIdentifierHelper.GetIdentifier(item);
        }

        public string Name
        {
            get { return string.Format("{0} List", ItemName); }
        }

        /// <summary>
        /// Adapter that lets the typed search serve as a Predicate&lt;object&gt;; the cast throws
        /// for items that are not T.
        /// </summary>
        protected bool search(Object item)
        {
            return search((T)item);
        }
        protected virtual bool search(T item)
        {
            // Without filter actions every item passes.
            if (FilterActions == null)
            {
                return true;
            }

            // With "All", an item passes if any action matches FilterText; with actions A and B
            // where only B matches, the item passes.
            if (SelectedFilter == "All")
            {
                if (FilterActions.Any(x => x.Item1(item, FilterText)))
                {
                    return true;
                }
                return false;
            }

            // Otherwise only the action whose label equals SelectedFilter is used; an unknown
            // label rejects every item.
            var filter = FilterActions.FirstOrDefault(x => x.Item2 == SelectedFilter);
            if (filter != null)
            {
                return filter.Item1(item, FilterText);
            }
            return false;
        }
        /// <summary>
        /// Each tuple pairs a match function taking the item and filter text with the label shown
        /// in the filter list.
        /// </summary>
        public List<Tuple<Func<T, string, bool>, string>> FilterActions { get; set; }
        public override List<string> Filters
        {
            get {
                if (this.FilterActions == null)
                {
                    return null;
                }
                // The labels come in FilterActions order, with "All" appended last; for actions
                // labelled Name and Code the list is Name, Code, All.
                var filters = this.FilterActions.Select(x => x.Item2).ToList();
                filters.Add("All");
                return filters;
            }
        }

        #endregion

        #region Collection refresh

        protected virtual void CollectionRefresh(T item)
        {
            Refresh();
        }

        /// <summary>
        /// Reloads from the collection service, running synchronously when no synchronization
        /// context is present.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                if (SynchronizationContext.Current == null)
                {
                    // The Items setter raises the change notification, and assigning again with
                    // the filter raises it a second time.
                    this.Items = Controller.GetCollection(query, includes);
                    if (filter != null)
                    {
                        Items = items.Where(filter);
                    }
                    this.OnCollectionChanged();
                }
                else
                {
                    // The load runs on a pool thread and assigns the field directly, since the
                    // property notification must be raised on the UI context.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            items = Controller.GetCollection(query, includes);
                            if (filter != null)
                            {
                                items = items.Where(filter);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Load errors are shown in a message box on the worker thread and do
                            // not stop the continuation.
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                        }


                    }
                    ).ContinueWith(x =>
                    {
                        try
                        {
                            // This continuation runs on the context captured when Refresh was
                            // called, so bindings update on the UI thread.
                            RaisePropertyChanged(() => Items);
                            this.OnCollectionChanged();
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception ex)
            {
                // Catches failures when starting the work, including a synchronous load failure.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }

        }
        #endregion

        #region New
        private DelegateCommand newCommand;
        public ICommand NewCommand
        {
            get {
                return this.newCommand
                       ?? (this.newCommand = new DelegateCommand(New, CanNew));
            }
        }
        /// <summary>
        /// Navigates to the new-item view with new=new in the query.
        /// </summary>
        protected virtual void New()
        {
            var param = new Microsoft.Practices.Prism.UriQuery();
            param.Add("new", "new");

            NavigationService.RequestNavigateAction(ItemNewView, param);
        }

        protected virtual bool CanNew()
        {
            return true;
        }
        #endregion

        #region Delete

        private DelegateCommand<System.Collections.IList> deleteCommand;
        public ICommand DeleteCommand
        {
            get {
                return this.deleteCommand
                       ?? (this.deleteCommand = new DelegateCommand<System.Collections.IList>(Delete, CanDelete));
            }
        }
        /// <summary>
        /// Keeps only elements of type T from the selection, asks for confirmation listing their
        /// identifiers, and on confirmation deletes each, reports success and reloads.
        /// </summary>
        protected virtual void Delete(System.Collections.IList items)
        {
            var collection = items.OfType<T>().ToList();
            try
            {
                // Runs under the "GrasslandPolicy" exception policy; the catch below shows an
                // error notification for exceptions that escape it.
                ExceptionManager.Process(() =>
                {
                    var n = new Confirmation();
                    n.Title = string.Format(Resources.Msgbox_ConfirmDelete_Title, ItemName);
                    n.Content = string.Format(Resources.Msgbox_ConfirmDelete_Content, ListBuilder.BuildList(x => ItemIdentifier(x), collection));

                    InteractionService.Raise(n, cf =>
                    {
                        // Nothing is deleted unless the user confirmed.
                        if ((cf as Confirmation).Confirmed)
                        {
                            //deleting the item
                            collection.ForEach(x => Controller.Delete(x));

                            InteractionService.Success(string.Format(Resources.Ntfcn_Delete_Content, ListBuilder.BuildList(x => ItemIdentifier(x), collection)), string.Format(Resources.Ntfcn_Delete_Title, ItemName));

                            Refresh();
                        }
                    });
                }, "GrasslandPolicy");

            }
            catch
            {
                InteractionService.Error(string.Format(Resources.Ntfcn_ErrorCreateUpdateDelete_Content, ListBuilder.BuildList(x => ItemIdentifier(x), collection)), Resources.Ntfcn_ErrorCreateUpdateDelete_Title);
            }
        }
        /// <summary>
        /// Deletion needs a non-null, non-empty selection.
        /// </summary>
        protected virtual bool CanDelete(System.Collections.IList items)
        {
            if (items != null && items.Count > 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Edit
        private DelegateCommand<T> editCommand;
        public ICommand EditCommand
        {
            get {
                return this.editCommand
                       ?? (this.editCommand = new DelegateCommand<T>(Edit, CanEdit));
            }
        }

        protected virtual void Edit(T item)
        {
            // Only items implementing IId can be edited, because the edit view is reached by id;
            // other items are ignored.
            if (item is IId)
            {
                var param = new Microsoft.Practices.Prism.UriQuery();
                param.Add("id", (item as IId).Id.ToString());

                NavigationService.RequestNavigateAction(ItemEditView, param);
            }
        }

        protected virtual bool CanEdit(T item)
        {
            return item != null;
        }
        #endregion

        #region View
        private DelegateCommand<T> viewCommand;
        public ICommand ViewCommand
        {
            get {
                return this.viewCommand
                       ?? (this.viewCommand = new DelegateCommand<T>(View, CanView));
            }
        }

        /// <summary>
        /// Opens the detail view by id; null items and items without IId do nothing.
        /// </summary>
        protected virtual void View(T item)
        {
            if (item == null)
            {
                return;
            }
            if (item is IId)
            {
                var param = new Microsoft.Practices.Prism.UriQuery();

                param.Add("id", (item as IId).Id.ToString());
                NavigationService.RequestNavigateAction(ItemDetailView, param);
            }
        }
        private bool CanView(T item)
        {
            return true;
        }
        #endregion

        #region Select
        private DelegateCommand<T> selectCommand;
        public ICommand SelectCommand
        {
            get {
                return selectCommand
                ?? (selectCommand = new DelegateCommand<T>(SelectItem));
            }
        }

        /// <summary>
        /// Does nothing here; subclasses override it to react to selection.
        /// </summary>
        protected virtual void SelectItem(T item)
        {
        }
        #endregion

        #region Decide

        private DelegateCommand<T> decideCommand;
        public ICommand DecideCommand
        {
            get {
                return this.decideCommand
                    ?? (this.decideCommand = new DelegateCommand<T>(decide));
            }
        }
        /// <summary>
        /// With Mode Select it confirms; with Mode Edit and an edit view it edits; otherwise it
        /// views when a detail view exists. In Edit mode without an edit view, it falls through to
        /// View.
        /// </summary>
        void decide(T item)
        {
            if (item == null)
            {
                return;
            }
            if (this.Mode == DisplayMode.Select)
            {
                Confirm(item);
            }
            else if (this.Mode == DisplayMode.Edit && Editable)
            {
                Edit(item);
            }
            else if (Viewable)
            {
                View(item);
            }
        }

        private DelegateCommand<T> confirmCommand;
        public ICommand ConfirmCommand
        {
            get {
                return confirmCommand
                       ?? (confirmCommand = new DelegateCommand<T>(Confirm, CanConfirm));
            }
        }
        /// <summary>
        /// Publishes the chosen item to ItemConfirmEvent subscribers, then releases navigation data
        /// unless the caller asked to keep it.
        /// </summary>
        protected virtual void Confirm(T item)
        {
            EventService
            .GetEvent<Infrastructure.Event.ItemConfirmEvent<T>>()
            .Publish(item);

            if (!NoRelease)
            {
                NavigationService.ReleaseNavigateData();
            }
        }

        protected virtual bool CanConfirm(T item)
        {
            return item != null;
        }

        private DelegateCommand cancelCommand;
        public ICommand CancelCommand
        {
            get {
                return cancelCommand
                       ?? (cancelCommand = new DelegateCommand(Cancel, CanCancel));
            }
        }
        /// <summary>
        /// Publishes default(T) on ItemCancelEvent so listeners can tell a cancel from a confirm,
        /// then releases navigation data like Confirm.
        /// </summary>
        protected virtual void Cancel()
        {
            EventService
            .GetEvent<Infrastructure.Event.ItemCancelEvent<T>>()
            .Publish(default(T));

            if (!NoRelease)
            {
                NavigationService.ReleaseNavigateData();
            }
        }

        protected virtual bool CanCancel()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// True only when the last navigation passed release=no.
        /// </summary>
        private bool NoRelease { get; set; }


        #region Navigation

        /// <summary>
        /// Always returns true, so Prism reuses this instance; it also records the navigation
        /// service.
        /// </summary>
        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext.NavigationService;
            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Reads mode and release from the parameters, signals CollectionChanged, then reloads.
        /// </summary>
        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext.NavigationService;
            var modeChar = navigationContext.Parameters["mode"];
            if (modeChar != null)
            {
                // Enum.Parse throws when the mode text does not name a DisplayMode member.
                Mode = (DisplayMode)Enum.Parse(typeof(DisplayMode), modeChar);
            }
            var release = navigationContext.Parameters["release"];
            // Any value other than "no", or no value, lets Confirm and Cancel release navigation
            // data.
            if (release != null && release == "no")
            {
                NoRelease = true;
            }
            else
            {
                NoRelease = false;
            }

            OnCollectionChanged();

            Refresh();
        }

        private DelegateCommand backCommand;
        public ICommand BackCommand
        {
            get {
                return backCommand
                    ?? (backCommand = new DelegateCommand(Back, CanBack));
            }
        }
        private void Back()
        {
            if (NavigationContext.Journal.CanGoBack)
            {
                NavigationContext.Journal.GoBack();
            }
        }
        /// <summary>
        /// Disabled until a navigation has supplied the navigation service.
        /// </summary>
        private bool CanBack()
        {
            return NavigationContext != null && NavigationContext.Journal.CanGoBack;
        }

        private DelegateCommand forwardCommand;

        public ICommand ForwardCommand
        {
            get {
                return forwardCommand
                    ?? (forwardCommand = new DelegateCommand(Forward, CanForward));
            }
        }

        void Forward()
        {
            if (NavigationContext.Journal.CanGoForward)
            {
                NavigationContext.Journal.GoForward();
            }
        }

        bool CanForward()
        {
            return NavigationContext != null && NavigationContext.Journal.CanGoForward;
        }
        #endregion

        #region Update and Done Update
        private DelegateCommand updateCommand;
        public ICommand UpdateCommand
        {
            get {
                return updateCommand
                    ?? (updateCommand = new DelegateCommand(Update, () => { return CanUpdate; }));
            }
        }

        /// <summary>
        /// Switches to Edit mode; the Mode setter re-evaluates both update commands.
        /// </summary>
        void Update()
        {
            this.Mode = DisplayMode.Edit;
        }

        /// <summary>
        /// Mode to return to after DoneUpdate; it is written only by the CanUpdate getter.
        /// </summary>
        private DisplayMode previousState;

        /// <summary>
        /// Reading this outside Edit mode stores the current Mode as previousState. Example: in
        /// Select mode the command query records Select, Update sets Edit, and DoneUpdate restores
        /// Select.
        /// </summary>
        public virtual bool CanUpdate
        {
            get {
                if (Mode == DisplayMode.Edit)
                {
                    return false;
                }
                previousState = Mode;
                return true;
            }
        }

        private DelegateCommand doneUpdateCommand;
        public ICommand DoneUpdateCommand
        {
            get {
                return doneUpdateCommand
                    ?? (doneUpdateCommand = new DelegateCommand(DoneUpdate, () => { return CanDoneUpdate; }));
            }
        }
        /// <summary>
        /// Restores the mode recorded by the last CanUpdate read before editing began.
        /// </summary>
        void DoneUpdate()
        {
            this.Mode = this.previousState;
        }

        /// <summary>
        /// True only in Edit mode, so exactly one of the update commands is enabled at a time.
        /// </summary>
        public bool CanDoneUpdate
        {
            get {
                if (Mode == DisplayMode.Edit)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

    }
}
