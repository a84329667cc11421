using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grassland.Declarative
{
    /// <summary>
    /// Finds the text an item is named by: its [ItemIdentifier] property.
    /// </summary>
    public static class ItemIdentifierHelper
    {
        /// <summary>
        /// The value at the end of the type's identifier path as text; null for a null item or a
        /// null value (an unsaved document has no id yet). An item whose type marks no identifier
        /// is named by its ToString().
        /// </summary>
        public static string GetIdentifier(object item)
        {
            if (item == null) return null;
            var path = GetIdentifierPath(item.GetType());
            if (!path.Any()) return item.ToString();
            object value = item;
            foreach (var property in path)
            {
                value = property.GetValue(value, null);
                if (value == null) return null;
            }
            return value.ToString();
        }

        /// <summary>
        /// The type's [ItemIdentifier] property, or null when it marks none.
        /// </summary>
        public static PropertyInfo GetIdentitierFromType(Type type)
        {
            return type.GetProperties().FirstOrDefault(x => Attribute.IsDefined(x, typeof(ItemIdentifierAttribute), true));
        }

        /// <summary>
        /// The identifier property, followed by the identifier of its type while that type marks
        /// one of its own (e.g. Customer then Name); empty when the type marks none.
        /// </summary>
        public static PropertyInfo[] GetIdentifierPath(Type type)
        {
            var path = new List<PropertyInfo>();
            var property = GetIdentitierFromType(type);
            while (property != null && !path.Contains(property))
            {
                path.Add(property);
                property = GetIdentitierFromType(property.PropertyType);
            }
            return path.ToArray();
        }
    }
}
