/*
 * Binding converter that passes values through unchanged toward the target; converting back throws
 * NotImplementedException, so it suits only one-way bindings.
 */
using System;
using System.Windows.Data;

namespace Grassland.Enterprise.Applications
{
    public class EntityLinkConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
