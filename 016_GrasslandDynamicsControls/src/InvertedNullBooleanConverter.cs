using System;
using System.Globalization;
using System.Windows.Data;

namespace Grassland.Dynamics.Controls
{
    /// <summary>True when the value is set (not null), e.g. to enable a link only when it has an id.</summary>
    public class InvertedNullBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
