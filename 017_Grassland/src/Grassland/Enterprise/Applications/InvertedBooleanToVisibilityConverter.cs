/*
 * Maps a bound bool to Visibility inversely: false gives Visible, while true, null or any non-bool
 * gives Collapsed. ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Grassland.Enterprise.Applications
{
    public class InvertedBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool && (bool)value == false)
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
