/*
 * A one-way WPF value converter that turns a bound value into display text through
 * DisplayNameHelper.
 */
using Grassland.Declarative;
using System;
using System.Windows.Data;

namespace Grassland.Infrastructure
{
    public class DisplayNameConverter : IValueConverter
    {
        public DisplayNameConverter() { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null becomes an empty string, so the helper is never called with null; ConvertBack
            // throws, so bindings that write back cannot use this converter.
            if (value == null) return string.Empty;
            return DisplayNameHelper.GetDisplayName(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
