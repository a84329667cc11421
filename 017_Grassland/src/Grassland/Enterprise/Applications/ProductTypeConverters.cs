using System;
using System.Windows;
using System.Windows.Data;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Binds a radio button to one value of its source: checked while the source equals the
    /// parameter; checking it sets the source to the parameter.
    /// </summary>
    public class MagicConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool && (bool)value ? parameter : Binding.DoNothing;
        }
    }

    /// <summary>
    /// Shows a part while its Enable... flag is true and hides it (keeping its place) otherwise.
    /// </summary>
    public class DisplayToHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
