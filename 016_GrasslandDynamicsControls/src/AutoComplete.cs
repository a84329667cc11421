/*
 * Entity look-up for WPF. AutoComplete is a TextBox that, on every text change, asks an
 * AutoCompleteEngine for matches and shows them in a list inside a popup. Choosing from the list
 * writes SelectedItem, KeyBinding and the display text back into the box. The generic engine
 * filters an ICollectionService's full collection by display text. When no engine has been given
 * by the time the box loads, one is requested from AutoCompleteGenerator using DataContext and
 * For.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Grassland.Declarative;
using Grassland.Foundation;

namespace Grassland.Dynamics.Controls
{
    /// <summary>The views an entity look-up opens: create, detail, edit and list (select).</summary>
    public class AutoCompleteViews
    {
        public Type CreateView { get; set; }

        public Type DetailView { get; set; }

        public Type EditView { get; set; }

        public Type ListView { get; set; }
    }

    /// <summary>Finds the entities whose display text (at DisplayPath) contains the typed text.</summary>
    public abstract class AutoCompleteEngine
    {
        public string DisplayPath { get; set; }

        public abstract IEnumerable Search(string text);

        /// <summary>The item's text at DisplayPath (the item itself when no path is set).</summary>
        public string DisplayText(object item)
        {
            if (item == null) return null;
            if (string.IsNullOrEmpty(DisplayPath)) return item.ToString();
            // Convert.ToString turns a null value at the path into an empty string, so only a null
            // item yields null.
            return Convert.ToString(PropertyHelper.RetrieveValueFromPropertyPath(PropertyHelper.GetPropertyPath(item, DisplayPath), item));
        }
    }

    /// <summary>Looks T up among the collection of T its service gives.</summary>
    public class AutoCompleteEngine<T> : AutoCompleteEngine where T : GrasslandEntity, new()
    {
        private readonly ICollectionService<T> service;

        public AutoCompleteEngine(ICollectionService<T> service)
        {
            this.service = service;
        }

        public override IEnumerable Search(string text)
        {
            // Empty text finds nothing, so clearing the box empties the list and closes the popup.
            if (string.IsNullOrEmpty(text)) return Enumerable.Empty<T>();
            // This is a case-insensitive substring match over the whole collection in the current
            // culture: "ann" matches "Joanne". ToList takes the result once, so the list doesn't
            // re-query the service.
            return service.GetCollection().Where(x => (DisplayText(x) ?? string.Empty).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
        }
    }

    /// <summary>
    /// A text box that looks an entity up through its engine: the matches show in a drop-down;
    /// picking one sets SelectedItem, KeyBinding (the item's KeyPath value) and the text, and
    /// raises Selected.
    /// </summary>
    public class AutoComplete : TextBox
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(AutoComplete), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty BindingProperty = DependencyProperty.Register(
            "Binding", typeof(object), typeof(AutoComplete), new PropertyMetadata(null));

        public static readonly DependencyProperty KeyBindingProperty = DependencyProperty.Register(
            "KeyBinding", typeof(object), typeof(AutoComplete), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly RoutedEvent SelectedEvent = EventManager.RegisterRoutedEvent(
            "Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoComplete));

        private readonly ListBox list = new ListBox();
        private readonly Popup popup;
        private AutoCompleteEngine engine;
        /// <summary>
        /// Set while Pick writes Text, so that this programmatic change doesn't start a new search
        /// and reopen the popup.
        /// </summary>
        private bool picking;

        public AutoComplete()
        {
            // StaysOpen false lets a click outside the box close the popup.
            popup = new Popup { Child = list, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            list.MouseUp += (s, e) => Pick();
            // Marking Enter as handled keeps it from going any further once the item has been
            // picked.
            list.KeyDown += (s, e) => { if (e.Key == Key.Enter) { Pick(); e.Handled = true; } };
            Loaded += (s, e) =>
            {
                // This runs only while no engine exists, so an engine given through SetEngine
                // before loading is kept, and later Loaded events don't generate again.
                if (engine == null && DataContext != null && For != null)
                    new AutoCompleteGenerator().generateContent(DataContext, For, this);
            };
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public object Binding
        {
            get { return GetValue(BindingProperty); }
            set { SetValue(BindingProperty, value); }
        }

        public object KeyBinding
        {
            get { return GetValue(KeyBindingProperty); }
            set { SetValue(KeyBindingProperty, value); }
        }

        /// <summary>The property of an item that holds its key.</summary>
        public string KeyPath { get; set; }

        /// <summary>The path, on the DataContext, of the key property this box looks up.</summary>
        public string For { get; set; }

        public AutoCompleteViews Views { get; set; }

        /// <summary>Set when an AutoCompleteExtension shows the view buttons for this box.</summary>
        public bool HasExtension { get; set; }

        public DataTemplate ItemTemplate
        {
            get { return list.ItemTemplate; }
            set { list.ItemTemplate = value; }
        }

        public event RoutedEventHandler Selected
        {
            add { AddHandler(SelectedEvent, value); }
            remove { RemoveHandler(SelectedEvent, value); }
        }

        public void SetEngine(AutoCompleteEngine engine)
        {
            this.engine = engine;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (picking || engine == null) return;
            list.ItemsSource = engine.Search(Text);
            // The popup opens only while the box has keyboard focus and at least one match is
            // found.
            popup.IsOpen = IsKeyboardFocusWithin && list.Items.Count > 0;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Down selects the first match and moves focus into the list, so that the list's Enter
            // handler can then pick it.
            if (e.Key == Key.Down && popup.IsOpen)
            {
                list.SelectedIndex = 0;
                (list.ItemContainerGenerator.ContainerFromIndex(0) as UIElement)?.Focus();
                e.Handled = true;
            }
        }

        private void Pick()
        {
            var item = list.SelectedItem;
            // Nothing is picked when the list has no selection.
            if (item == null) return;
            popup.IsOpen = false;
            picking = true;
            SelectedItem = item;
            // KeyBinding is read by reflection from a public instance property named KeyPath. If
            // no such property exists, KeyBinding becomes null.
            if (!string.IsNullOrEmpty(KeyPath)) KeyBinding = item.GetType().GetProperty(KeyPath)?.GetValue(item, null);
            Text = engine.DisplayText(item);
            picking = false;
            // The caret moves to the end of the picked text, and focus returns to the box before
            // Selected bubbles up.
            CaretIndex = Text?.Length ?? 0;
            Focus();
            RaiseEvent(new RoutedEventArgs(SelectedEvent, this));
        }
    }
}
