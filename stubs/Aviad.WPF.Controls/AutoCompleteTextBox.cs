// Stand-in for Aviad.WPF.Controls' AutoCompleteTextBox: a text box that lists the suggestions of its
// ItemsSource in a drop-down while it has focus; Down moves into the list, and Enter or a click on a
// suggestion puts its text in the box and raises Selected.
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Aviad.WPF.Controls
{
    /// <summary>
    /// A text box whose ItemsSource fills a popup list below it, shown while it has focus and the
    /// source has items. Down focuses the first entry. Enter or a mouse-up on a selected entry
    /// copies that entry's ToString into Text and raises Selected.
    /// </summary>
    public class AutoCompleteTextBox : TextBox
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(AutoCompleteTextBox),
            new PropertyMetadata(null, (d, e) => ((AutoCompleteTextBox)d).ShowSuggestions()));

        public static readonly RoutedEvent SelectedEvent = EventManager.RegisterRoutedEvent(
            "Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoCompleteTextBox));

        private readonly ListBox list = new ListBox();
        private readonly Popup popup;

        public AutoCompleteTextBox()
        {
            popup = new Popup { Child = list, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            list.MouseUp += (s, e) => Pick();
            list.KeyDown += (s, e) => { if (e.Key == Key.Enter) { Pick(); e.Handled = true; } };
            LostKeyboardFocus += (s, e) => { if (!list.IsKeyboardFocusWithin) popup.IsOpen = false; };
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public event RoutedEventHandler Selected
        {
            add { AddHandler(SelectedEvent, value); }
            remove { RemoveHandler(SelectedEvent, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            ShowSuggestions();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Down && popup.IsOpen)
            {
                list.SelectedIndex = 0;
                var item = list.ItemContainerGenerator.ContainerFromIndex(0) as UIElement;
                if (item != null) item.Focus();
                e.Handled = true;
            }
        }

        private void ShowSuggestions()
        {
            list.ItemsSource = ItemsSource;
            popup.IsOpen = IsKeyboardFocusWithin && ItemsSource != null && ItemsSource.Cast<object>().Any();
        }

        private void Pick()
        {
            if (list.SelectedItem == null) return;
            popup.IsOpen = false;
            Text = list.SelectedItem.ToString();
            CaretIndex = Text.Length;
            Focus();
            RaiseEvent(new RoutedEventArgs(SelectedEvent, this));
        }
    }
}
