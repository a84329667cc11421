using System;
using System.Globalization;
using System.Windows.Data;
using Grassland.Utilities;

namespace Grassland.Infrastructure
{
	/// <summary>
	/// Shows a date relative to now ("5 minutes ago", "yesterday"); anything else passes through.
	/// </summary>
	public class RelativeTimeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is DateTime ? RelativeTimeHelper.Convert((DateTime)value) : value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
