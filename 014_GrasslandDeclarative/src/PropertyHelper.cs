using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grassland.Declarative
{
    /// <summary>
    /// Resolves dotted property paths such as "Model.Customer.Name".
    /// </summary>
    public static class PropertyHelper
    {
        /// <summary>
        /// The properties along the path, starting from the object's type and going on through
        /// each property's declared type; null when a name on the path is not found.
        /// </summary>
        public static PropertyInfo[] GetPropertyPath(object source, string path)
        {
            var type = source.GetType();
            var result = new List<PropertyInfo>();
            foreach (var name in path.Split('.'))
            {
                var property = type.GetProperties().FirstOrDefault(x => x.Name == name);
                if (property == null) return null;
                result.Add(property);
                type = property.PropertyType;
            }
            return result.ToArray();
        }

        /// <summary>
        /// Reads the path's properties one after another from the item; null as soon as a value
        /// on the way is null.
        /// </summary>
        public static object RetrieveValueFromPropertyPath(PropertyInfo[] path, object item)
        {
            object value = item;
            foreach (var property in path)
            {
                if (value == null) return null;
                value = property.GetValue(value, null);
            }
            return value;
        }
    }
}
