// Stand-in for Odyssey.Controls' RibbonBar: a selector over its Tabs plus the tabs of the contextual
// tab set that is shown; selecting a tab raises SelectedTabIndexChanged.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Odyssey.Controls
{
    public class RibbonTabItem : HeaderedItemsControl
    {
    }

    public class RibbonContextualTabSet : HeaderedItemsControl
    {
        private readonly ObservableCollection<RibbonTabItem> tabs = new ObservableCollection<RibbonTabItem>();

        public RibbonContextualTabSet()
        {
            ItemsSource = tabs;
        }

        public Collection<RibbonTabItem> Tabs
        {
            get { return tabs; }
        }
    }

    public class RibbonBar : Selector
    {
        public static readonly RoutedEvent SelectedTabIndexChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedTabIndexChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(RibbonBar));

        public static readonly DependencyProperty ContextualTabSetProperty = DependencyProperty.Register(
            "ContextualTabSet", typeof(RibbonContextualTabSet), typeof(RibbonBar),
            new PropertyMetadata(null, (d, e) => ((RibbonBar)d).ShowTabs()));

        private readonly ObservableCollection<RibbonTabItem> tabs = new ObservableCollection<RibbonTabItem>();
        private readonly ObservableCollection<RibbonContextualTabSet> contextualTabSets = new ObservableCollection<RibbonContextualTabSet>();
        private readonly ObservableCollection<RibbonTabItem> shown = new ObservableCollection<RibbonTabItem>();

        public RibbonBar()
        {
            ItemsSource = shown;
            tabs.CollectionChanged += (s, e) => ShowTabs();
        }

        public event RoutedPropertyChangedEventHandler<int> SelectedTabIndexChanged
        {
            add { AddHandler(SelectedTabIndexChangedEvent, value); }
            remove { RemoveHandler(SelectedTabIndexChangedEvent, value); }
        }

        public Collection<RibbonTabItem> Tabs
        {
            get { return tabs; }
        }

        public Collection<RibbonContextualTabSet> ContextualTabSets
        {
            get { return contextualTabSets; }
        }

        public RibbonContextualTabSet ContextualTabSet
        {
            get { return (RibbonContextualTabSet)GetValue(ContextualTabSetProperty); }
            set { SetValue(ContextualTabSetProperty, value); }
        }

        public RibbonTabItem SelectedTabItem
        {
            get { return SelectedItem as RibbonTabItem; }
            set { SelectedItem = value; }
        }

        /// <summary>Shows the ribbon's own tabs followed by those of the contextual set, keeping the selection if it is still shown.</summary>
        private void ShowTabs()
        {
            var selected = SelectedItem;
            var all = tabs.Concat(ContextualTabSet == null ? Enumerable.Empty<RibbonTabItem>() : ContextualTabSet.Tabs).ToList();
            shown.Clear();
            all.ForEach(shown.Add);
            if (selected != null && shown.Contains(selected))
                SelectedItem = selected;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var oldIndex = e.RemovedItems.Count > 0 ? shown.IndexOf(e.RemovedItems[0] as RibbonTabItem) : -1;
            RaiseEvent(new RoutedPropertyChangedEventArgs<int>(oldIndex, SelectedIndex, SelectedTabIndexChangedEvent));
        }
    }
}
