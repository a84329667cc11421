/*
 * Negates a bool in a binding; a null or non-bool value makes the unboxing cast in Convert throw.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Grassland.Infrastructure
{
	public class InverseBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !((bool) value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
