/*
 * Maps a DisplayMode value to Visible when it equals the mode named in the converter parameter,
 * and to Collapsed otherwise. It works in one direction only.
 */
namespace Grassland.Infrastructure
{
    #region

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    #endregion

    public class ModeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is parsed by name with case sensitivity, so a null parameter or an
            // unknown name throws.
            return (DisplayMode) value == (DisplayMode) Enum.Parse(typeof (DisplayMode), parameter.ToString()) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
