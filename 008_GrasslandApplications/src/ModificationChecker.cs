using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grassland.Applications
{
    /// <summary>
    /// Tells whether an entity changed since SetOriginal: it keeps the values of the entity's
    /// public readable properties of simple types (value types and strings) and compares them.
    /// </summary>
    public class ModificationChecker
    {
        private Dictionary<string, object> original;

        public void SetOriginal(object item)
        {
            this.original = snapshot(item);
        }

        public bool IsModified(object item)
        {
            var current = snapshot(item);
            if (this.original == null || current == null)
                return this.original != current;
            return current.Any(x => !this.original.TryGetValue(x.Key, out var value) || !Equals(value, x.Value));
        }

        private static Dictionary<string, object> snapshot(object item)
        {
            if (item == null)
                return null;
            return item.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.CanRead && x.GetIndexParameters().Length == 0
                    && (x.PropertyType.IsValueType || x.PropertyType == typeof(string)))
                .ToDictionary(x => x.Name, x => x.GetValue(item, null));
        }
    }
}
