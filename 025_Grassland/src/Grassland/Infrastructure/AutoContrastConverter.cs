/*
 * Picks black or white as a foreground that contrasts with a bound solid-color brush; any other
 * value yields black, and converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Grassland.Infrastructure
{
    public class AutoContrastConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var brush = value as SolidColorBrush;

            if (brush == null) return Brushes.Black;

            var color = brush.Color;

            // Weights the linear ScRGB channels: pure red gives 0.2126, under 0.5, so white;
            // yellow gives 0.9278, so black.
            var luma = 0.2126 * color.ScR + 0.7152 * color.ScG + 0.0722 * color.ScB;
            if (luma < 0.5)
                return Brushes.White;
            else
                return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
