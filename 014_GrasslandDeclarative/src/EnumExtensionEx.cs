using System;
using System.Collections.Generic;
using System.Linq;

namespace Grassland.Declarative
{
    /// <summary>
    /// Lists of an enum's values with their display names, for combo boxes and filters.
    /// </summary>
    public static class EnumExtensionEx
    {
        /// <summary>
        /// Each value of the enum type, in declaration order, with its display name. The hint
        /// (a property's UIHint) selects nothing in the enums the code has; it is accepted as given.
        /// </summary>
        public static Dictionary<object, string> GetValueDescription(this Type enumType, string hint = null)
        {
            return Enum.GetValues(enumType).Cast<object>().ToDictionary(x => x, x => x.GetDisplayName());
        }

        /// <summary>
        /// Each value's name with its display name, for settings stored as the value's name.
        /// </summary>
        public static Dictionary<string, string> GetDescription(this Type enumType)
        {
            return Enum.GetValues(enumType).Cast<object>().ToDictionary(x => x.ToString(), x => x.GetDisplayName());
        }

        /// <summary>
        /// A first entry (null, header) to prompt a choice, then each value with its display name.
        /// </summary>
        public static List<Tuple<object, string>> GetSelectionList(this Type enumType, string header)
        {
            var list = new List<Tuple<object, string>> { new Tuple<object, string>(null, header) };
            list.AddRange(Enum.GetValues(enumType).Cast<object>().Select(x => new Tuple<object, string>(x, x.GetDisplayName())));
            return list;
        }
    }
}
