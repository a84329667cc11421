/*
 * A date range picker control that turns each change of its filter view model into a bubbling
 * ValueChanged routed event carrying the old and the new range.
 */
namespace Grassland.Infrastructure
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Picks the date range of the DateTimeFilter (a DateTimeFilterVM) of its DataContext; raises
    /// ValueChanged with the new range.
    /// </summary>
    public partial class DateTimeFilterV : UserControl
    {
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Tuple<DateTime?, DateTime?>>), typeof(DateTimeFilterV));

        /// <summary>
        /// The last range raised; it is null until the first change, so the first event's old value
        /// is null.
        /// </summary>
        private Tuple<DateTime?, DateTime?> value;

        public DateTimeFilterV()
        {
            InitializeComponent();
        }

        public event RoutedPropertyChangedEventHandler<Tuple<DateTime?, DateTime?>> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private void Changed(object sender, RoutedEventArgs e)
        {
            var filter = presets.DataContext as DateTimeFilterVM;
            // When the presets element's DataContext is not a DateTimeFilterVM, nothing is raised
            // and the stored range stays as it was.
            if (filter == null) return;
            var old = value;
            value = new Tuple<DateTime?, DateTime?>(filter.FromDate, filter.ToDate);
            RaiseEvent(new RoutedPropertyChangedEventArgs<Tuple<DateTime?, DateTime?>>(old, value, ValueChangedEvent));
        }
    }
}
