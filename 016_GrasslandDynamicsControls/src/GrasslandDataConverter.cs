using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Microsoft.Practices.ServiceLocation;
using Grassland.Foundation;

namespace Grassland.Dynamics.Controls
{
    /// <summary>
    /// Shows a "Selection" property (its key) as the matching item's text: the UIHint parameter's
    /// ControlParameters name the entity Type and its Key and Value properties; the items come from
    /// the entity's collection service. An unknown key shows as it is.
    /// </summary>
    public class GrasslandDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hint = parameter as UIHintAttribute;
            if (value == null || hint == null) return value;
            var entityType = (Type)hint.ControlParameters["Type"];
            var serviceType = typeof(ICollectionService<>).MakeGenericType(entityType);
            var service = ServiceLocator.Current.GetInstance(serviceType);
            var items = (IEnumerable)serviceType.GetMethod("GetCollection").Invoke(service, new object[] { null, null });
            var key = entityType.GetProperty(hint.ControlParameters["Key"].ToString());
            var text = entityType.GetProperty(hint.ControlParameters["Value"].ToString());
            var match = items.Cast<object>().FirstOrDefault(x => Equals(key.GetValue(x, null), value));
            return match == null ? value : text.GetValue(match, null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
