using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations;


namespace Grassland.Foundation
{
    /// <summary>
    /// Retrieves Metadata other specific attributes and performs special handling when using buddy classes.
    /// </summary>
    public static class AttributeRetriever
    {
        /// <summary>
        /// Retrieves from the annotated entity or the buddy class the attribute specified.
        /// </summary>
        /// <typeparam name="T">Type of attribute you are trying to grab.</typeparam>
        /// <param name="type">This is the type of the class you are trying to reach into to get an attribute.</param>
        /// <returns>Attribute T (if exists on interrogated type)</returns>
        public static T GetAttribute<T>(this Type type)
        {
            // Attributes declared on the type are added first and the buddy class's after, so
            // LastOrDefault prefers a buddy class attribute over one on the type itself.
            List<T> customAttributes = new List<T>();

            //first check the actual type for any specific attributes.
            var attributes = type.GetCustomAttributes(typeof(T), true).OfType<T>();
            // Passing true also gathers attributes inherited from base classes; OfType drops any
            // result that is not a T.
            customAttributes.AddRange(attributes.ToList());

            //then look for a metadata class associated with this class.
            var entities = type.GetCustomAttributes(typeof(MetadataTypeAttribute), true).OfType<MetadataTypeAttribute>();

            // Without a MetadataType attribute only the type's own attributes count, and the
            // result is default(T) when there are none.
            if (entities.Any())
            {
                // If several MetadataType attributes are found, for example one inherited and one
                // declared, only the last one returned is searched.
                MetadataTypeAttribute buddyClass = entities.Last();
                attributes = buddyClass.MetadataClassType.GetCustomAttributes(typeof(T), true).OfType<T>();
                customAttributes.AddRange(attributes.ToList());
            }

            //check to see if there are any attributes defined.
            return customAttributes.LastOrDefault();
        }

        /// <summary>
        /// Retrieves from the annotated entity or the buddy class the attribute specified.
        /// </summary>
        /// <typeparam name="T">Type of attribute you are trying to grab.</typeparam>
        /// <param name="type">This is the type of the class you are trying to reach into to get an attribute.</param>
        /// <returns>Attribute T (if exists on annotated type)</returns>
        public static IEnumerable<T> GetAttributes<T>(this Type type)
        {
            // Returns the type's own attributes first and then those of the buddy class, with
            // duplicates kept; the list is empty, never null, when nothing matches.
            List<T> customAttributes = new List<T>();

            //first check the actual type for any specific attributes.
            var attributes = type.GetCustomAttributes(typeof(T), true).OfType<T>();
            customAttributes.AddRange(attributes.ToList());

            //then look for a metadata class associated with this class.
            var entities = type.GetCustomAttributes(typeof(MetadataTypeAttribute), true).OfType<MetadataTypeAttribute>();

            if (entities.Any())
            {
                MetadataTypeAttribute buddyClass = entities.Last();
                attributes = buddyClass.MetadataClassType.GetCustomAttributes(typeof(T), true).OfType<T>();
                customAttributes.AddRange(attributes.ToList());
            }

            //check to see if there are any attributes defined.
            return customAttributes.ToList();
        }
        
        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="current"> Object to interrogate for attribute</param>
        /// <param name="propertyInfo">Propertyinfo of Member (look for attribute on)</param>
        /// <returns>Attribute T (if exists on annotated member)</returns>
        public static T GetAttribute<T>(object current, PropertyInfo propertyInfo)
        {
            // The buddy class is found from the runtime type of current, not from the type that
            // declares propertyInfo, so current must not be null.
            List<T> customAttributes = new List<T>();

            //first check the actual property for any specific attributes.
            var attributes = propertyInfo.GetCustomAttributes(typeof(T), true).OfType<T>();
            customAttributes.AddRange(attributes.ToList());
    
            //then search the buddy class for the same property.
            var entities = current.GetType().GetCustomAttributes(typeof(MetadataTypeAttribute), true).OfType<MetadataTypeAttribute>();
            
            if(entities.Any())
            {
                MetadataTypeAttribute buddyClass = entities.Last();
                // The buddy property is matched by name only, and a name that is missing on the
                // buddy class is skipped rather than treated as an error.
                var property = buddyClass.MetadataClassType.GetProperty(propertyInfo.Name);
                
                if (property != null)
                {
                    // An attribute on the buddy property wins over one on the real property,
                    // because it is added later and LastOrDefault takes the last.
                    attributes = property.GetCustomAttributes(typeof(T), true).OfType<T>();
                    
                    customAttributes.AddRange(attributes.ToList());
                }
            }

            //check to see if there are any attributes defined.
            return customAttributes.LastOrDefault();
        }

        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <typeparam name="T">The Type of Attribute</typeparam>
        /// <param name="propertyInfo">The property info attribute to interrogate.</param>
        /// <returns>The Attribute T</returns>
        public static T GetAttribute<T>(this PropertyInfo propertyInfo)
        {
            // Only the property itself is searched here; buddy classes are ignored, unlike the
            // overload that takes an object.
            List<T> customAttributes = new List<T>();

            //first check the actual property for any specific attributes.
            var attributes = propertyInfo.GetCustomAttributes(typeof(T), true).OfType<T>();
            customAttributes.AddRange(attributes.ToList());

            //check to see if there are any attributes defined.
            return customAttributes.LastOrDefault();
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <typeparam name="T">The Type of Attribute</typeparam>
        /// <param name="propertyInfo">The property info attribute to interrogate.</param>
        /// <returns>The Attribute T</returns>
        public static List<T> GetAttributes<T>(this PropertyInfo propertyInfo)
        {
            List<T> customAttributes = new List<T>();

            //first check the actual property for any specific attributes.
            var attributes = propertyInfo.GetCustomAttributes(typeof(T), true).OfType<T>();
            customAttributes.AddRange(attributes.ToList());

            //check to see if there are any attributes defined.
            return customAttributes;
        }

      
        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="current">The current.</param>
        /// <returns></returns>
        public static T GetAttribute<T>(object current)
        {
            // Looks only at type-level attributes of the runtime type, including its buddy class;
            // current must not be null.
            return GetAttribute<T>(current.GetType());
        }

    }
}
