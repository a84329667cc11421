/*
 * Lets a caller name a property with a lambda such as x => x.Items and records that property name
 * as a collection change on the entity's EntityHandler.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Grassland.Domain
{
    public static class GrasslandStandardEntityExtension
    {
		public static void RecordCollectionChange<T>(this T instance, Expression<Func<T, object>> propertySelector)
			where T : GrasslandStandardEntity
        {
			// Only a direct member access counts. A body wrapped in a conversion, as with a boxed
			// value-type property, records nothing, and so does a null handler.
			if(propertySelector.Body is MemberExpression member)
            {
				if(member.Member is PropertyInfo property && instance.EntityHandler != null)
                {
					instance.EntityHandler.RecordCollectionChanges(property.Name);
                }
            }
		}
	}
}
