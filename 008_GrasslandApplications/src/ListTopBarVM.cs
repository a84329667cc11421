/*
 * View model for a list page's filter bar. Each entry in Filters is a tuple of display name,
 * property path and value type, and the selected entry's type decides which input the bar shows: a
 * date range, an enum dropdown, a toggle, an entity autocomplete or plain text. Changes to the
 * text, the selected value, the date range or the selected field raise SearchTriggered, unless
 * IsSearch is true. Add turns the current field and value into a TopBarFilter that wraps a
 * QueryModelDetail and appends it to FilterItems. Add and Remove then raise SearchTriggered
 * directly, and the subscribers do the actual querying.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Practices.Prism.ViewModel;

using Grassland.Dynamics.Controls;
using Grassland.Foundation.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace Grassland.Applications
{
    /// <summary>
    /// 高级列表页面
    /// </summary>
    [QuickPropertyChanged]
    [AutoCommands]
    public class ListTopBarVM : NotificationObject, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// 筛选内容
        /// </summary>
        private AutoComplete autoCompleteContent;


        /// <summary>
        /// 已选结果
        /// </summary>
        private object selectedItem;

        /// <summary>
        /// 搜索文本
        /// </summary>
        private string searchText;

        /// <summary>
        /// 查询触发事件
        /// </summary>
        public event Action SearchTriggered;

        /// <summary>
        /// 查询领域筛选器
        /// </summary>
        public ObservableCollection<TopBarFilter> FilterItems { get; set; }

        /// <summary>
        /// 当前筛选规则
        /// </summary>
        private Tuple<string, string, Type> selectedFilter;

        /// <summary>
        /// 顶栏过滤条件类型
        /// </summary>
        private ListTopBarFilterType filterType;

        /// <summary>
        /// 顶栏过滤条件类型
        /// </summary>
        [RaiseChanged]
        public ListTopBarFilterType FilterType
        {
            get
            {
                return filterType;
            }
            set
            {
                filterType = value;
            }
        }

        /// <summary>
        /// 日期范围查询
        /// </summary>
        public DateTimeFilterVM DateFilter { get; set; }

        /// <summary>
        /// Entity type of the listed rows. SelectedFilter walks an int field's property path from
        /// this type and builds an instance of it with Activator.CreateInstance, so the type needs
        /// a public parameterless constructor when such a field is chosen.
        /// </summary>
        public Type ListType { get; set; }

        /// <summary>
        /// 触发查询事件
        /// </summary>
        public void OnSearchTrigger()
        {
            // With no subscribers the event delegate is null, and invoking it would throw, so the
            // check comes first.
            if (SearchTriggered != null)
            {
                SearchTriggered();
            }
        }

        /// <summary>
        /// 结合实体使用的自动完成控件
        /// </summary>
        public AutoComplete AutoCompleteContent
        {
            get { return autoCompleteContent; }
            set
            {
                autoCompleteContent = value;
                // Notifies because the whole control instance is replaced, and the view must pick
                // up the new object.
                RaisePropertyChanged(() => AutoCompleteContent);
            }
        }

        /// <summary>
        /// 下拉选项集
        /// </summary>
        private Dictionary<object, string> optionList;

        /// <summary>
        /// 下拉选项集
        /// </summary>
        [RaiseChanged]
        public Dictionary<object, string> OptionList
        {
            get
            {
                return optionList;
            }
            set
            {
                optionList = value;
            }
        }

        /// <summary>
        /// 初始化顶栏过滤条件
        /// </summary>
        public ListTopBarVM()
        {
            DateFilter = new DateTimeFilterVM();
            // Only the date filter's TextDisplay changes lead to a search; see
            // DateFilter_PropertyChanged.
            DateFilter.PropertyChanged += DateFilter_PropertyChanged;
            Filters = new ObservableCollection<Tuple<string, string, Type>>();
            // Subscribed before any field is added, so the first field added is selected
            // automatically.
            Filters.CollectionChanged += Filters_CollectionChanged;
            FilterItems = new ObservableCollection<TopBarFilter>();
            AllowMultiFilter = true;
        }

        /// <summary>
        /// 是否存在查询字段
        /// </summary>
        public bool HasFilters
        {
            get
            {
                // Filters has a public setter and could be set to null. A replacement collection
                // would also not carry this constructor's CollectionChanged subscription.
                return Filters != null && Filters.Any();
            }
        }

        /// <summary>
        /// 集合变更事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Filters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on every add, remove or replace, but only acts when the first element differs
            // from the current selection. Adding a second field to a one-field list therefore
            // changes nothing.
            if (Filters != null && Filters.Any() && SelectedFilter != Filters.First())
            {
                // Writes the field rather than SelectedFilter. This skips the setter's Search
                // call, the entity autocomplete setup and the change notification for
                // SelectedFilter. A text-typed field leaves FilterType unchanged here.
                selectedFilter = Filters.First();
                if (selectedFilter.Item3 == typeof(DateTime) || selectedFilter.Item3 == typeof(DateTime?))
                {
                    FilterType = ListTopBarFilterType.DatePicker;
                }
                else if (selectedFilter.Item3.IsEnum)
                {
                    FilterType = ListTopBarFilterType.Select;
                    OptionList = selectedFilter.Item3.GetValueDescription();
                    // Going through the SelectedItem setter still runs Search, unless IsSearch is
                    // set.
                    SelectedItem = OptionList.First().Key;
                }
                else if (selectedFilter.Item3 == typeof(bool) || selectedFilter.Item3 == typeof(bool?))
                {
                    FilterType = ListTopBarFilterType.Toggle;
                    SelectedItem = true;
                }
                else if (selectedFilter.Item3 == typeof(int) || selectedFilter.Item3 == typeof(int?))
                {
                    if (ListType != null)
                    {
                        ListType.GetPropertyPath(selectedFilter.Item2);
                    }
                }
            }
        }

        /// <summary>
        /// 日期范围选择变更事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DateFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsSearch suppresses this automatic search just as it does in the property setters.
            if (e.PropertyName == "TextDisplay" && !IsSearch)
            {
                Search();
            }
        }

        /// <summary>
        /// 属性变更通知辅助方法
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Public entry point for a notification raised by name.
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// 当前筛选关键字
        /// </summary>
        public Tuple<string, string, Type> SelectedFilter
        {
            get
            {
                return selectedFilter;
            }
            set
            {
                selectedFilter = value;
                // The type check order matters because an enum is tested before bool and int. For
                // example, DateTime? gives DatePicker, an enum gives Select with its first value
                // preselected, bool starts the toggle at true, and string falls through to Text.
                if (selectedFilter.Item3 == typeof(DateTime) || selectedFilter.Item3 == typeof(DateTime?))
                {
                    FilterType = ListTopBarFilterType.DatePicker;
                }
                else if (selectedFilter.Item3.IsEnum)
                {
                    FilterType = ListTopBarFilterType.Select;
                    OptionList = selectedFilter.Item3.GetValueDescription();
                    SelectedItem = OptionList.First().Key;
                }
                else if (selectedFilter.Item3 == typeof(bool) || selectedFilter.Item3 == typeof(bool?))
                {
                    FilterType = ListTopBarFilterType.Toggle;
                    SelectedItem = true;
                }
                else if (selectedFilter.Item3 == typeof(int) || selectedFilter.Item3 == typeof(int?))
                {
                    if (ListType != null)
                    {
                        // types holds ListType followed by the type of each returned property.
                        // After the reversal, Skip(1).First is the type just before the last
                        // property's type.
                        var props = ListType.GetPropertyPath(selectedFilter.Item2).ToList();
                        var types = props.Select(x => x.PropertyType).ToList();
                        types.Insert(0, ListType);
                        // Needs at least one returned property, so that a last property and a
                        // parent type both exist.
                        if (types.Count > 1)
                        {
                            types.Reverse();
                            var lastParent = types.Skip(1).First();
                            // Drops the last two characters of the last property's name. For
                            // example, a property named CustomerId gives Customer. The entity
                            // autocomplete is used only when the parent type also has a property
                            // with that shortened name.
                            var sn = props.Last().Name.Substring(0, props.Last().Name.Count() - 2);
                            if (lastParent.GetProperties().Select(x => x.Name).Contains(sn))
                            {
                                //需要使用下拉列表
                                FilterType = ListTopBarFilterType.Entity;
                                // A fresh row object becomes the autocomplete's DataContext, so
                                // its For path resolves against ListType.
                                var instance = Activator.CreateInstance(ListType);
                                if (AutoCompleteContent != null)
                                {
                                    // Detaches from the outgoing control so the handler, which
                                    // reads AutoCompleteContent, is not left on the old instance.
                                    AutoCompleteContent.Loaded -= AutoCompleteContent_Loaded;
                                }
                                AutoCompleteContent = new AutoComplete()
                                {
                                    HasExtension = true,
                                    For = selectedFilter.Item2,
                                    DataContext = instance
                                };
                                // The binding is set on Loaded because a RelativeSource ancestor
                                // lookup needs the control to be in the visual tree.
                                AutoCompleteContent.Loaded += AutoCompleteContent_Loaded;
                            }
                        }
                    }
                }
                else
                {
                    FilterType = ListTopBarFilterType.Text;
                }
                // Searches before raising SelectedFilter's change notification, so SearchTriggered
                // handlers already see the new field.
                if (!IsSearch)
                {
                    Search();
                }
                RaisePropertyChanged(() => SelectedFilter);
            }

        }

        private void AutoCompleteContent_Loaded(object sender, RoutedEventArgs e)
        {
            // Points at the SelectedItem of the nearest StackPanel ancestor's DataContext and
            // links the autocomplete's key to it.
            Binding binding = new Binding("DataContext.SelectedItem");
            binding.RelativeSource = new RelativeSource()
            {
                AncestorType = typeof(StackPanel)
            };
            AutoCompleteContent.SetBinding(AutoComplete.KeyBindingProperty, binding);
        }

        /// <summary>
        /// 已选结果
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // Any assignment notifies and searches, even one that repeats the current value.
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                if (!IsSearch)
                {
                    Search();
                }
            }
        }

        /// <summary>
        /// 搜索文本属性
        /// </summary>
        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                // Add clears this property, and that goes through this setter, so it can also
                // trigger a search.
                searchText = value;
                RaisePropertyChanged(() => SearchText);
                if (!IsSearch)
                {
                    Search();
                }
            }
        }

        /// <summary>
        /// 查询字段选项集
        /// </summary>
        public ObservableCollection<Tuple<string, string, Type>> Filters { get; set; }

        /// <summary>
        /// While true, the setters and the date filter skip their automatic Search. Direct calls to
        /// Search, Add and Remove still raise the event.
        /// </summary>
        private bool isSearch;
        /// <summary>
        /// 查询触发属性
        /// </summary>
        [RaiseChanged]
        public bool IsSearch
        {
            get
            {
                return isSearch;
            }
            set
            {
                isSearch = value;
            }
        }

        /// <summary>
        /// 查询方法
        /// </summary>
        [AutoCommand]
        public void Search()
        {
            // Only raises the event, so the query itself depends on whoever subscribes to
            // SearchTriggered.
            OnSearchTrigger();
        }

        /// <summary>
        /// 初始化查询过滤器
        /// </summary>
        /// <param name="filterDetails"></param>
        public void AddFilters(List<TopBarFilter> filterDetails)
        {
            // Appends in the given order without checking for duplicates.
            filterDetails.ForEach(x =>
            {
                FilterItems.Add(x);
            });
        }

        /// <summary>
        /// 增加筛选条件
        /// </summary>
        [AutoCommand]
        public void Add()
        {
            // The start and end dates are copied whatever the field's type. ParameterType is
            // "Enum" for enums and otherwise the type's Name, which is "Int32" for int and
            // "Nullable`1" for int?.
            var model = new QueryModelDetail()
                    {
                        QueryText = SearchText,
                        ParameterName = SelectedFilter.Item2,
                        ParameterType = SelectedFilter.Item3.IsEnum ? "Enum" : SelectedFilter.Item3.Name,
                        StartDate = DateFilter.FromDate,
                        EndDate = DateFilter.ToDate
                    };
            var filterItem = new TopBarFilter()
            {
                Model = model
            };
            // By default the chip shows the field's display name and the typed text.
            if (SelectedFilter != null)
            {
                filterItem.Name = SelectedFilter.Item1;
                filterItem.Filter = SearchText;
            }
            // Only non-nullable DateTime swaps the text for the date range's display, so DateTime?
            // keeps SearchText.
            if (SelectedFilter.Item3 == typeof(DateTime))
            {
                filterItem.Filter = DateFilter.TextDisplay;
            }
            if (SelectedFilter != null && SelectedFilter.Item3.IsEnum)
            {
                var sFullName = SelectedFilter.Item3.FullName;
                // For example, an enum with full name Ns.Status and a selected value whose
                // ToString is Active gives "Ns.Status.Active".
                model.EnumValue = string.Format("{0}.{1}", sFullName, SelectedItem);
                filterItem.Filter = SelectedItem.ToString();
            }
            else if (SelectedFilter != null && (SelectedFilter.Item3 == typeof(int) || SelectedFilter.Item3 == typeof(int?))) //主键情况
            {
                if (SelectedItem != null)
                {
                    // For int fields, the key chosen in the entity autocomplete replaces the typed
                    // text as the query value.
                    model.QueryText = SelectedItem.ToString();
                }
            }
            else if(SelectedFilter != null && SelectedItem != null && (SelectedFilter.Item3 == typeof(bool) || SelectedFilter.Item3 == typeof(bool?)))
            {
                // For example, a bool field with path IsActive and a selected value of true builds
                // "it.IsActive = True", because bool.ToString capitalises the value.
                model.Query = "it."+SelectedFilter.Item2+" = "+ SelectedItem.ToString();
                filterItem.Filter = SelectedItem.ToString();
            }
            else if (SelectedFilter != null && SelectedFilter.Item3 == typeof(Type))
            {
                // For this type, Item2 is a format string whose {0} receives the typed text,
                // inside a quoted literal, so its single quotes are doubled.
                model.Query = string.Format(SelectedFilter.Item2, (SearchText ?? string.Empty).Replace("'", "''"));
            }
            // After appending, the bar resets to an empty text and the first field. With IsSearch
            // false, both setters search, and the final call raises SearchTriggered again, so the
            // event can fire three times.
            FilterItems.Add(filterItem);
            SearchText = string.Empty;
            SelectedFilter = Filters.First();
            OnSearchTrigger();
        }

        /// <summary>
        /// 增加按钮状态
        /// </summary>
        /// <returns></returns>
        public bool canAdd()
        {
            // Adding is enabled when text is typed or when the selected field is not a string. For
            // example, a string field with empty text gives false, while a bool field gives true
            // regardless of text.
            return !string.IsNullOrEmpty(SearchText) ||(SelectedFilter != null && SelectedFilter.Item3 != typeof(string));
        }

        private bool allowMultiFilter;
        /// <summary>
        /// 是否允许多筛选条件
        /// </summary>
        [RaiseChanged]
        public bool AllowMultiFilter
        {
            get
            {
                return allowMultiFilter;
            }
            set
            {
                allowMultiFilter = value;
            }
        }

        /// <summary>
        /// 剔除筛选单元
        /// </summary>
        /// <param name="filter"></param>
        [AutoCommand]
        public void Remove(TopBarFilter filter)
        {
            // Searches even if the filter was not in the list, because Remove then simply returns
            // false.
            FilterItems.Remove(filter);
            OnSearchTrigger();
        }
        public System.Windows.Input.ICommand SearchCommand { get; set; }
        public System.Windows.Input.ICommand AddCommand { get; set; }
        public System.Windows.Input.ICommand RemoveCommand { get; set; }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            // Explicit implementation, so it can be called only through the
            // INotifyPropertyChangedAmendment interface. It forwards the ready-made event args to
            // NotifyHelper.
            NotifyHelper.RaiseArgEvent(this, e);
        }
    }
}
