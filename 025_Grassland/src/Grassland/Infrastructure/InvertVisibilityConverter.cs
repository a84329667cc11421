/*
 * Swaps Visible and Collapsed in a binding, while Hidden is returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Grassland.Infrastructure
{
	public class InvertVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The unboxing cast throws when the bound value is null or not a Visibility.
			var visibility = (Visibility)value;
			switch (visibility)
			{
				case Visibility.Collapsed:
					return Visibility.Visible;

				case Visibility.Visible:
					return Visibility.Collapsed;

				default:
					return visibility;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
