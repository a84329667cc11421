/*
 * Provides a generic, paged list screen for one entity type, with columns, filters, selection,
 * edit/select modes and navigation to the item views. SetColumn and SetSummary are meant to be
 * chained after construction: they fill the grid columns, the top-bar filters and the summary
 * line. A search in the top bar, a page change, a RefreshEvent for T or arriving at the view all
 * go through refresh. refresh builds a QueryModel from the paginator and the selected filter,
 * queries Service on a background task, then pushes the results back into the paginator and Items.
 * Commands either navigate to the new/edit/detail/action views by id, or publish confirm events
 * when the list is used as a picker in Select mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Windows.Input;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Regions;
using System.Threading.Tasks;
using Grassland.Infrastructure.Utility;
using BradaFen.Grassland.Infrastructure.Utility;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Grassland.Foundation.DTO;
using Grassland.Foundation;
using System.Linq.Expressions;
using System.Windows.Data;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Newtonsoft.Json;
using Grassland.Infrastructure.Event;
using System.ComponentModel.DataAnnotations;
using Grassland.Declarative;
using System.Reflection;
using Grassland.Dynamics.Controls;
using Grassland.Foundation.ViewModels;
using System.Windows;
using System.Text.RegularExpressions;
using Grassland.Applications.Properties;
using Grassland;
namespace Grassland.Applications
{
    /// <summary>
    /// The list view model for entity type T. T needs a parameterless constructor because SetColumn
    /// creates a sample instance to generate display bindings.
    /// </summary>
    public class ListVM<T> : NotificationObject, INavigationAware where T : GrasslandEntity, new()
    {
        private IEventAggregator eventAggregator;
        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public IEventAggregator EventService { get; set; }
        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return eventAggregator;
            }
            // The setter subscribes to RefreshEvent<T> when the aggregator is injected, so any
            // publisher of that event makes this list reload.
            set
            {
                eventAggregator = value;
                eventAggregator.GetEvent<RefreshEvent<T>>().Subscribe(refreshList);
            }
        }

        /// <summary>
        /// The published item is ignored and the current page is simply reloaded, with no reset to
        /// page one.
        /// </summary>
        private void refreshList(T item)
        {
            refresh(false);
        }
        /// <summary>
        /// Holds the current page of results; subclasses can read it directly without raising
        /// change notifications.
        /// </summary>
        protected List<T> items;
        public virtual List<T> Items
        {
            get
            {
                return items;
            }
            // Setting Items also notifies NoItem, since that depends on Items. When summaries are
            // registered, it rebuilds SummaryText from the new items.
            set
            {
                items = value;
                RaisePropertyChanged(() => Items);
                RaisePropertyChanged(() => NoItem);

                if (summaryItems.Any())
                {
                    // Each summary is rendered as "name: value" and the pairs are joined with
                    // spaces, e.g. "Count: 12 Total: 340".
                    SummaryText = string.Join(" ", summaryItems.Select(x => x.Item1 + ": " + x.Item2(items)));
                }
            }
        }

        /// <summary>
        /// True when Items is null or empty; its change is raised from the Items setter.
        /// </summary>
        public bool NoItem
        {
            get
            {
                return (this.Items == null) || !this.Items.Any();
            }
        }
        public virtual Type ItemNewView { get; set; }
        public virtual Type ItemEditView { get; set; }
        public virtual Type ItemDetailView { get; set; }
        public virtual Type ItemActionView { get; set; }
        public virtual Type ItemsActionView { get; set; }
        /// <summary>
        /// The view, edit and new capabilities follow from whether the matching view type was
        /// supplied. Delete is always offered.
        /// </summary>
        public virtual bool Viewable { get { return ItemDetailView != null; } }
        public virtual bool Editable { get { return ItemEditView != null; } }
        public virtual bool Newable { get { return ItemNewView != null; } }
        public virtual bool Deleteable { get { return true; } }
        /// <summary>
        /// Not assigned anywhere in this class; it is left for bindings or subclasses.
        /// </summary>
        public List<T> SelectedItems { get; set; }
        public PaginationVM Paginator { get; set; }
        public ListTopBarVM ListTopBar { get; set; }
        public ColumnsCollection<T> ColumnCollection { get; set; }
        public virtual string Name
        {
            get
            {
                // Used as a screen title: the entity's display name followed by " List".
                return DisplayNameHelper.GetDisplayName(typeof(T)) + " List";
            }
        }
        public virtual string ItemName
        {
            get
            {
                // The name is resolved lazily from T's display name. Assigning null or an empty
                // string makes it fall back to that default again.
                if (string.IsNullOrEmpty(itemName))
                {
                    itemName = DisplayNameHelper.GetDisplayName(typeof(T));
                }
                return itemName;
            }
            set
            {
                itemName = value;
            }
        }
        [Dependency]
        public IServiceBase<T> Service { get; set; }

        /// <summary>
        /// Public pass-through so that code outside the class can raise change notifications for
        /// any property name.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// In this three-argument form, editView serves as both the edit view and the new view.
        /// </summary>
        public ListVM(Type detailView = null, Type editView = null, Type actionView = null) : this(detailView, editView, editView, actionView)
        {

        }

        /// <summary>
        /// Navigation includes passed to every query by processQuery. Subclasses set it to load
        /// related data together with the list.
        /// </summary>
        protected string[] includes = new string[] { };
        private string itemName;
        /// <summary>
        /// Registered summaries, each a label plus a function that turns the current items into
        /// display text.
        /// </summary>
        private List<Tuple<string, Func<IEnumerable<T>, string>>> summaryItems = new List<Tuple<string, Func<IEnumerable<T>, string>>>();

        /// <summary>
        /// Wires the paginator and the top bar to refresh. ItemsActionView is left unset here.
        /// </summary>
        public ListVM(Type detailView, Type editView, Type createView, Type actionView)
        {
            ItemEditView = editView;
            ItemNewView = createView;
            ItemDetailView = detailView;
            ItemActionView = actionView;
            ColumnCollection = new ColumnsCollection<T>();
            Paginator = new PaginationVM();
            Paginator.PageUpdated += Paginator_PageUpdated;
            ListTopBar = new ListTopBarVM { ListType = typeof(T) };
            // The search event is throttled to 0.8 s, so typing only triggers one query after the
            // input has been quiet for that long.
            Observable.FromEvent(h => ListTopBar.SearchTriggered += h, h => ListTopBar.SearchTriggered -= h).Throttle(TimeSpan.FromSeconds(0.8)).Subscribe(x =>
            {
                this.ListTopBar_SearchTriggered();
            });
        }

        /// <summary>
        /// A new search resets to the first page, because the old page number may not exist in the
        /// filtered result.
        /// </summary>
        private void ListTopBar_SearchTriggered()
        {
            refresh(true);
        }

        private void Paginator_PageUpdated()
        {
            refresh(false);
        }

        public bool? FirstLoad { get; set; }
        /// <summary>
        /// A hook for subclasses to adjust the query before it is sent. The base version only
        /// attaches includes.
        /// </summary>
        protected virtual QueryModel processQuery(QueryModel model)
        {
            model.Includes = includes;
            return model;
        }

        /// <summary>
        /// The query runs on a background task while Paginator.Busy is set; the continuation stores
        /// the page data and the items. Passing reset forces the first page.
        /// </summary>
        protected virtual void refresh(bool reset = false)
        {
            if (Service == null) return;
            Paginator.Busy = true;

            Task.Factory.StartNew(() =>
            {
                // The paginator counts pages from 1 and the query from 0. For example, paginator
                // page 3 becomes query page 2, and paginator page 0 becomes 0.
                var search = new QueryModel()
                {
                    CurrentPage = Paginator.CurrentPage > 0 ? Paginator.CurrentPage - 1 : 0,
                    Pagination = true,
                    PageSize = Paginator.PageSize
                };
                // Filter tuples are (column name, property path, value type), as added by
                // SetColumn. Item2 and Item3 drive the branches below.
                if (ListTopBar != null && ListTopBar.SelectedFilter != null)
                {
                    search.SearchText = ListTopBar.SearchText;
                    search.Type = ListTopBar.SelectedFilter.Item2;
                    search.QueryType = ListTopBar.SelectedFilter.Item3.IsEnum ? "Enum" : ListTopBar.SelectedFilter.Item3.Name;
                    search.StartDate = ListTopBar.DateFilter.FromDate;
                    search.EndDate = ListTopBar.DateFilter.ToDate;
                    search.MultipleFilters = ListTopBar.FilterItems.Select(x => x.Model).ToList();
                }
                // Enum filters send the selected value as "Full.Enum.TypeName.Value" in
                // FilterType, instead of using free text.
                if (ListTopBar != null && ListTopBar.SelectedFilter != null && ListTopBar.SelectedFilter.Item3.IsEnum)
                {
                    var enumClass = ListTopBar.SelectedFilter.Item3.FullName;
                    search.FilterType = string.Format("{0}.{1}", enumClass, ListTopBar.SelectedItem);
                }
                else
                if (ListTopBar != null && ListTopBar.SelectedFilter != null && (ListTopBar.SelectedFilter.Item3 == typeof(int) || ListTopBar.SelectedFilter.Item3 == typeof(int?)))
                {
                    if (ListTopBar.SelectedItem != null)
                        search.SearchText = ListTopBar.SelectedItem.ToString();
                }
                else
                    if (ListTopBar != null && ListTopBar.SelectedFilter != null && (ListTopBar.SelectedFilter.Item3 == typeof(bool) || ListTopBar.SelectedFilter.Item3 == typeof(bool?)))
                {
                    if (ListTopBar.SelectedItem != null)
                        search.Query = "it." + ListTopBar.SelectedFilter.Item2 + " = " + ListTopBar.SelectedItem.ToString();
                }
                else if (ListTopBar != null && ListTopBar.SelectedFilter != null && ListTopBar.SelectedFilter.Item3 == typeof(Type))
                {
                    // When the filter's type is Type itself, the filter path is used as a format
                    // pattern and the search text fills its {0} slot, inside a quoted literal, so
                    // its single quotes are doubled.
                    search.Query = string.Format(ListTopBar.SelectedFilter.Item2, (ListTopBar.SearchText ?? string.Empty).Replace("'", "''"));
                }

                // The reset is applied after the filters are built, so it overrides whatever page
                // the paginator showed.
                if (reset)
                    search.CurrentPage = 0;
                var proc = processQuery(search);
                var model = Service.Query(proc);

                return model;

            }).ContinueWith(x =>
            {
                Paginator.Busy = false;
                // The page number from the result is converted back to 1-based. Page size is only
                // copied back when the service returned a non-zero size.
                Paginator.CurrentPage = x.Result.CurrentPage + 1;
                Paginator.TotalItems = x.Result.TotalItems;
                if (x.Result.PageSize != 0)
                    Paginator.PageSize = x.Result.PageSize;
                Items = x.Result.List.ToList();
            });
        }

        /// <summary>
        /// Adds a grid column and, when searchable, a top-bar filter, then returns this for
        /// chaining. A null selector means the column is defined by bindingBase alone.
        /// </summary>
        public ListVM<T> SetColumn<TProperty>(Expression<Func<T, TProperty>> propertySelector, string columnName = null, bool searchable = true, double width = 0, string visibilityPath = null, Binding bindingBase = null, Type columnType = null, object columnTemplate = null, string format = null, string cellStyle = null)
        {
            if (propertySelector != null)
            {
                // Only member-access selectors such as x => x.Customer.Name are accepted. Anything
                // else leaves the list unchanged.
                var member = propertySelector.Body as MemberExpression;
                if (member == null)
                    return this;

                var props = PropertyHelper<T>.GetPropertyPath<TProperty>(propertySelector);
                if (props == null || !props.Any())
                    return this;

                // The names of the properties from the path helper are joined with dots; this path
                // is both the column path and the filter path.
                var path = string.Join(".", props.Select(x => x.Name));


                if (string.IsNullOrEmpty(columnName))
                {
                    // With no explicit name, the last property name is split into words, e.g.
                    // OrderDate becomes "Order Date".
                    columnName = ListVM<T>.ToSeparatedWords(props.Last().Name);
                }

                Type actualType = typeof(TProperty);
                // Nullable types are unwrapped so that an int? column registers as int, which
                // matches the int branch in refresh.
                if (actualType.IsGenericType && actualType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {

                    Type type = Nullable.GetUnderlyingType(actualType) ?? actualType;
                    actualType = type;
                }
                // An explicit columnType overrides the property's type, and that type decides
                // which filter branch refresh takes.
                if (columnType != null)
                    actualType = columnType;
                var collumnVM = new CollectionColumnViewModel
                {
                    ColumnName = columnName,
                    Width = width,
                    Path = path,
                    VisibilityPath = visibilityPath,
                    ColumnTemplate = columnTemplate,
                    CellStyle = cellStyle,
                    Format = format
                };
                // The binding and the alignment come from the display metadata of a fresh T for
                // this path.
                var container = ContentGenerator.GenerateDisplayBinding(new T(), string.Join(".", props.Select(x => x.Name)));
                
                collumnVM.Binding = container.Item1;
                switch (container.Item2)
                {
                    case DynamicDisplayAlignment.Center:
                        collumnVM.Alignment = ColumnAlignment.Center;
                        break;
                    case DynamicDisplayAlignment.Right:
                        collumnVM.Alignment = ColumnAlignment.Right;
                        break;
                    default:
                        collumnVM.Alignment = ColumnAlignment.Left;
                        break;
                }

                ColumnCollection.Add(collumnVM);
                if (searchable)
                {
                    // The tuple's Item2 (path) and Item3 (type) are what refresh reads when this
                    // filter is selected.
                    var elem = new Tuple<string, string, Type>(collumnVM.ColumnName, collumnVM.Path, actualType);
                    ListTopBar.Filters.Add(elem);
                }
            }
            else
            {
                // This branch dereferences bindingBase to get its path, so it is the caller's job
                // to pass one whenever the selector is null.
                var collumnVM = new CollectionColumnViewModel { ColumnName = columnName, Width = width, VisibilityPath = visibilityPath, ColumnTemplate = columnTemplate, CellStyle = cellStyle, Format = format };
                var container = ContentGenerator.GenerateDisplayBinding(new T(), bindingBase.Path.Path);
                if (container != null)
                {
                    collumnVM.Binding = container.Item1;

                    switch (container.Item2)
                    {
                        case DynamicDisplayAlignment.Center:
                            collumnVM.Alignment = ColumnAlignment.Center;
                            break;
                        case DynamicDisplayAlignment.Right:
                            collumnVM.Alignment = ColumnAlignment.Right;
                            break;
                        default:
                            collumnVM.Alignment = ColumnAlignment.Left;
                            break;
                    }
                }
                // An explicitly supplied binding replaces the generated one, while the generated
                // alignment is kept. This form of column never adds a filter.
                if (bindingBase != null)
                {
                    collumnVM.Binding = bindingBase;
                }

                ColumnCollection.Add(collumnVM);
            }
            return this;
        }

        /// <summary>
        /// Puts a space before each capital letter, which may be followed by one lowercase letter,
        /// then trims. For example, "TotalID" becomes "Total I D".
        /// </summary>
        public static string ToSeparatedWords(string value)
        {
            if (value != null)
                return Regex.Replace(value, "([A-Z][a-z]?)", " $1").Trim();
            return value;
        }

        /// <summary>
        /// Width of the row header. It is 0 when the check column is hidden.
        /// </summary>
        private int rowHeaderWidth = 0;
        public int RowHeaderWidth
        {
            get
            {
                return rowHeaderWidth;
            }
            set
            {
                rowHeaderWidth = value;
                RaisePropertyChanged(() => RowHeaderWidth);
            }
        }

        private DelegateCommand showCheckCommand;
        public ICommand ShowCheckCommand
        {
            get
            {
                return showCheckCommand ?? (showCheckCommand = new DelegateCommand(showCheck));
            }
        }
        /// <summary>
        /// Toggles the check column: any positive width hides it (0), and 0 shows it at 25.
        /// </summary>
        void showCheck()
        {
            if (RowHeaderWidth > 0)
            {
                RowHeaderWidth = 0;
                return;
            }
            RowHeaderWidth = 25;
        }


        private DisplayMode mode = DisplayMode.View;
        public DisplayMode Mode
        {
            get
            {
                return mode;
            }
            // Dependent mode flags and command guards are notified together with Mode.
            set
            {
                mode = value;
                RaisePropertyChanged(() => Mode);
                RaisePropertyChanged(() => this.SelectEditMode);
                RaisePropertyChanged(() => this.CanUpdate);
                RaisePropertyChanged(() => CanDoneUpdate);
            }
        }

        /// <summary>
        /// True in Edit or Select mode, the modes where rows are picked rather than opened.
        /// </summary>
        public bool SelectEditMode
        {
            get
            {
                return mode == DisplayMode.Edit || mode == DisplayMode.Select;
            }
        }

        private DelegateCommand updateCommand;

        public ICommand UpdateCommand
        {
            get
            {
                return this.updateCommand ?? (this.updateCommand = new DelegateCommand(Update, () => CanUpdate));
            }
        }

        private void Update()
        {
            Mode = DisplayMode.Edit;
        }
        /// <summary>
        /// Reading this while not in Edit mode also records the current mode in previousState. That
        /// is the mode DoneUpdate goes back to, so the guard has to be evaluated before Update
        /// switches to Edit.
        /// </summary>
        public virtual bool CanUpdate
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
                return this.doneUpdateCommand ?? (this.doneUpdateCommand = new DelegateCommand(DoneUpdate, () => CanDoneUpdate));
            }
        }

        /// <summary>
        /// Restores the mode captured by CanUpdate, e.g. View → Edit → View, or Select → Edit →
        /// Select.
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




        private DelegateCommand newCommand;
        public ICommand NewCommand
        {
            get
            {
                return this.newCommand ?? (this.newCommand = new DelegateCommand(New, CanNew));
            }
        }
        /// <summary>
        /// Opens the new-item view with a "new" query parameter set to "new".
        /// </summary>
        protected virtual void New()
        {
            var query = new Microsoft.Practices.Prism.UriQuery();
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
                return deleteCommand ?? (deleteCommand = new DelegateCommand<IList>(Delete, CanDelete));
            }
        }



        /// <summary>
        /// Asks for confirmation that lists the identifiers of the selected items. When confirmed,
        /// it deletes each one through Service and shows a success notice.
        /// </summary>
        protected virtual void Delete(IList items)
        {
            var collection = items.OfType<T>().ToList();

            try
            {
                // Exceptions from this block are routed through the "GrasslandPolicy" handling
                // policy. Anything that still escapes is caught below.
                ExceptionManager.Process(() =>
                   {
                       InteractionService.Raise(new Confirmation { Title = string.Format(Resources.Msgbox_ConfirmDelete_Title, ItemName), Content = string.Format(Resources.Msgbox_ConfirmDelete_Content, ListBuilder.BuildList(x => ItemIdentifierHelper.GetIdentifier(x), collection)) }, cf =>
                      {
                          if ((cf as Confirmation).Confirmed)
                          {
                              collection.ForEach(x => Service.Delete(x));
                              InteractionService.Success(string.Format(Resources.Ntfcn_Delete_Content, ListBuilder.BuildList(x => ItemIdentifierHelper.GetIdentifier(x), collection)), string.Format(Resources.Ntfcn_Delete_Title, ItemName));
                          }
                      });

                   }, "GrasslandPolicy");
            }
            catch
            {
                // On failure an error notice lists the affected items, and the method returns
                // without reloading the list.
                InteractionService.Error(string.Format(Resources.Ntfcn_ErrorCreateUpdateDelete_Content, ListBuilder.BuildList(x => ItemIdentifierHelper.GetIdentifier(x), collection)), Resources.Ntfcn_ErrorCreateUpdateDelete_Title);
                return;
            }
            // The reload starts again from the first page, since deletions can shrink the page
            // count.
            refresh(true);
        }
        protected virtual bool CanDelete(IList items)
        {
            return items != null && items.Count > 0;
        }

        private DelegateCommand<T> selectCommand;
        public ICommand SelectCommand
        {
            get
            {
                return selectCommand ?? (selectCommand = new DelegateCommand<T>(SelectItem));
            }
        }
        /// <summary>
        /// Opens the single-item contextual menu only in View mode, for an item with an id, and
        /// when an action view exists.
        /// </summary>
        protected virtual void SelectItem(T item)
        {
            if (item != null && item is IId && Mode == DisplayMode.View && ItemActionView != null)
            {
                var query = new UriQuery
                {
                    {"id", ((IId)item).Id.ToString()}
                   
                };
                NavigationService.RequestContextualMenu(ItemActionView, query);
            }
        }

        private DelegateCommand<IList> multiSelectCommand;
        public ICommand MultiSelectCommand
        {
            get
            {
                return multiSelectCommand ?? (multiSelectCommand = new DelegateCommand<IList>(MultiSelectItem));
            }
        }
        /// <summary>
        /// Does nothing without a multi-item action view, or in Select mode where selection means
        /// picking.
        /// </summary>
        protected virtual void MultiSelectItem(IList items)
        {
            if (ItemsActionView == null || Mode == DisplayMode.Select)
                return;

            var itemsList = items.OfType<T>().ToList();
            // With more than one item, the single-item menu is closed and the multi-item menu
            // opens with comma-joined ids, e.g. "4,7". With one item or none, the multi-item menu
            // is closed.
            if (itemsList.Count > 1)
            {
                if (ItemActionView != null)
                {
                    NavigationService.RemoveContextualMenu(ItemActionView);
                }
                var query = new UriQuery
                {
                   {"ids", String.Join<int>(",",itemsList.OfType<IId>().Select(x=>x.Id)) }
                  
                };
                NavigationService.RequestContextualMenu(ItemsActionView, query);
            }
            else
            {
                NavigationService.RemoveContextualMenu(ItemsActionView);
                
            }
        }

        private DelegateCommand<IList> confirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                return confirmCommand ?? (confirmCommand = new DelegateCommand<IList>(Confirm, x => CanConfirm(x)));
            }
        }
        /// <summary>
        /// Publishes both the first item and the whole list, so listeners for either single or
        /// multiple picks are answered. On an empty list the first item is null.
        /// </summary>
        protected virtual void Confirm(IList items)
        {
            var collection = items.OfType<T>().ToList();
            var first = collection.FirstOrDefault();

            EventService.GetEvent<ItemConfirmEvent<T>>().Publish(first);
            EventService.GetEvent<ItemsConfirmEvent<T>>().Publish(collection);
        }
        protected virtual bool CanConfirm(IList items)
        {
            return items != null && items.Count > 0;
        }

        private DelegateCommand<IList> editCommand;
        public ICommand EditCommand
        {
            get
            {
                return editCommand ?? (editCommand = new DelegateCommand<IList>(Edit, CanEdit));
            }
        }
        /// <summary>
        /// Only the first selected item is edited, and only if it has an id.
        /// </summary>
        protected virtual void Edit(IList items)
        {
            var collection = items.OfType<T>().ToList();
            var first = collection.FirstOrDefault();
            if (first != null && first is IId)
            {
                var query = new UriQuery
                {
                    {"id", ((IId)first).Id.ToString()}
                    
                };
                NavigationService.RequestNavigateAction(ItemEditView, query);
            }
        }
        protected virtual bool CanEdit(IList items)
        {
            return items != null && items.Count > 0;
        }

        private DelegateCommand<T> viewCommand;
        public ICommand ViewCommand
        {
            get
            {
                return viewCommand ?? (viewCommand = new DelegateCommand<T>(View, CanView));
            }
        }
        /// <summary>
        /// Navigates to the detail view by id. Items without an id are ignored.
        /// </summary>
        protected virtual void View(T item)
        {
            if (item == null)
                return;
            if (item is IId)
            {
                var query = new UriQuery
                {
                    {"id", ((IId)item).Id.ToString()}
                    
                };
                NavigationService.RequestNavigateAction(ItemDetailView, query);
            }
        }
        private bool CanView(T item)
        {
            return true;
        }
        private DelegateCommand<T> decideCommand;
        public ICommand DecideCommand
        {
            get
            {
                return decideCommand ?? (decideCommand = new DelegateCommand<T>(decide));
            }
        }
        /// <summary>
        /// Picks the action for a row activation by mode: Select confirms the item, Edit opens the
        /// editor if an edit view exists, and otherwise it opens details if a detail view exists.
        /// </summary>
        private void decide(T item)
        {
            if (item == null) return;

            if (Mode == DisplayMode.Select)
            {
                Confirm(new List<T> { item });
                return;
            }
            else if (Mode == DisplayMode.Edit && Editable)
            {
                Edit(new List<T> { item });
                return;
            }
            else if (Viewable)
            {
                View(item);
            }


        }


        public IRegionNavigationService NavigationContext { get; set; }
        /// <summary>
        /// Returns false for any real navigation, so Prism does not reuse this instance as the
        /// target. The region navigation service is remembered before that.
        /// </summary>
        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            if (navigationContext == null)
                return true;
            NavigationContext = navigationContext.NavigationService;

            return false;

        }

        /// <summary>
        /// Closes both contextual menus, so that they do not outlive the list when navigating away.
        /// </summary>
        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
            if (ItemActionView != null)
            {
                NavigationService.RemoveContextualMenu(ItemActionView);
            }
            if (ItemsActionView != null)
            {
                NavigationService.RemoveContextualMenu(ItemsActionView);
            }
        }

        /// <summary>
        /// Applies the optional "filters" parameter (a JSON list of TopBarFilter) and the "mode"
        /// parameter (a DisplayMode name such as Select), then loads the current page.
        /// </summary>
        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext == null)
                return;
            NavigationContext = navigationContext.NavigationService;
            var filters = navigationContext.Parameters["filters"];
            if (filters != null)
            {
                ListTopBar.AddFilters(JsonConvert.DeserializeObject<List<TopBarFilter>>(filters));
            }
            var modeSwitch = navigationContext.Parameters["mode"];
            if (modeSwitch != null)
            {
                // Enum.Parse throws on a name that is not a DisplayMode member.
                Mode = (DisplayMode)Enum.Parse(typeof(DisplayMode), modeSwitch);
            }

            refresh();
        }


        /// <summary>
        /// Registers a summary for chaining. It takes effect on the next assignment of Items.
        /// </summary>
        public ListVM<T> SetSummary(string name, Func<IEnumerable<T>, string> expression)
        {
            summaryItems.Add(new Tuple<string, Func<IEnumerable<T>, string>>(name, expression));
            return this;
        }

        private string summaryText;
        public string SummaryText { get { return summaryText; } set { summaryText = value; RaisePropertyChanged(() => SummaryText); } }

        private bool enableManage = true;

        /// <summary>
        /// Notifies bindings when it changes. The flag itself does not affect any logic in this
        /// class.
        /// </summary>
        public bool EnableManage
        {
            get
            {
                return enableManage;
            }
            set
            {
                enableManage = value;
                RaisePropertyChanged(() => EnableManage);
            }
        }


    }
}
