using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Grassland.Applications
{
    /// <summary>
    /// The properties along a member path of T, outermost first: x => x.Customer.Name gives
    /// Customer, Name; null when the path holds anything but properties.
    /// </summary>
    public static class PropertyHelper<T>
    {
        public static IEnumerable<PropertyInfo> GetPropertyPath<TProperty>(Expression<Func<T, TProperty>> selector)
        {
            var result = new List<PropertyInfo>();
            var body = selector.Body is UnaryExpression unary ? unary.Operand : selector.Body;
            while (body is MemberExpression member)
            {
                var property = member.Member as PropertyInfo;
                if (property == null)
                    return null;
                result.Insert(0, property);
                body = member.Expression;
            }
            return result;
        }
    }

    public static class TypePropertyPathExtension
    {
        /// <summary>
        /// The properties along a dotted path ("Customer.Name") from the type on, each looked up on
        /// the previous one's type; null when a name on the path is not found.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetPropertyPath(this Type type, string path)
        {
            var result = new List<PropertyInfo>();
            foreach (var name in path.Split('.'))
            {
                var property = type.GetProperty(name);
                if (property == null)
                    return null;
                result.Add(property);
                type = property.PropertyType;
            }
            return result;
        }
    }
}
