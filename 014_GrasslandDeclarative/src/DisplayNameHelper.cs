using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Grassland.Declarative
{
    /// <summary>
    /// The names types, properties and enum values are shown to the user with.
    /// </summary>
    public static class DisplayNameHelper
    {
        /// <summary>
        /// A type, property or field shows its [Display(Name)] or [DisplayName] (a property also
        /// the one on its MetadataType buddy), else its name split into words; an enum value shows
        /// its field's name the same way; any other value shows its ToString().
        /// </summary>
        public static string GetDisplayName(this object value)
        {
            if (value == null) return null;
            var member = value as MemberInfo;
            if (member == null && value is Enum)
            {
                var name = Enum.GetName(value.GetType(), value);
                if (name == null) return value.ToString();
                member = value.GetType().GetField(name);
            }
            if (member == null) return value.ToString();

            var display = displayOf(member);
            if (display == null && member is PropertyInfo && member.DeclaringType != null)
            {
                // Entities keep their annotations on a buddy class named by [MetadataType].
                var buddy = member.DeclaringType.GetCustomAttributes(typeof(MetadataTypeAttribute), true)
                    .OfType<MetadataTypeAttribute>().LastOrDefault();
                var buddyProperty = buddy?.MetadataClassType.GetProperty(member.Name);
                if (buddyProperty != null) display = displayOf(buddyProperty);
            }
            if (display != null) return display;

            var memberName = member.Name;
            if (member is Type && ((Type)member).IsGenericType) memberName = memberName.Substring(0, memberName.IndexOf('`'));
            return ToSeparatedWords(memberName);
        }

        private static string displayOf(MemberInfo member)
        {
            var display = member.GetCustomAttributes(typeof(DisplayAttribute), true).OfType<DisplayAttribute>().FirstOrDefault();
            if (display != null && display.GetName() != null) return display.GetName();
            var displayName = member.GetCustomAttributes(typeof(DisplayNameAttribute), true).OfType<DisplayNameAttribute>().FirstOrDefault();
            return displayName?.DisplayName;
        }

        /// <summary>
        /// Puts a space before each capital letter along with at most one following lowercase
        /// letter, then trims. For example, "OrderDate" becomes "Order Date".
        /// </summary>
        public static string ToSeparatedWords(this string value)
        {
            if (value != null)
                return Regex.Replace(value, "([A-Z][a-z]?)", " $1").Trim();
            return value;
        }
    }
}
