using System;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace Grassland.Foundation
{
    /// <summary>To help determine if we have a dynamic class.
    /// </summary>
    public static class GrasslandDynamicHelper
    {
        /// <summary>Serializes the specified serializable dictionary.
        /// </summary>
        /// <param name="serializable">The serializable dictionary.</param>
        /// <returns>the json</returns>
        public static string Serialize(IDictionary<string, object> serializable)
        {
            return JsonConvert.SerializeObject(serializable);
        }

        /// <summary>Deserializes the specified serialized json.
        /// </summary>
        /// <param name="serializedJson">The serialized json.</param>
        /// <returns>the objects</returns>
        public static ExpandoObject Deserialize(string serializedJson)
        {
            // Deserializes into an ExpandoObject, so nested JSON objects also become
            // ExpandoObjects, not JObjects.
            ExpandoObjectConverter converter =  new ExpandoObjectConverter ();
            return JsonConvert.DeserializeObject<ExpandoObject>(serializedJson, converter);
        }

        /// <summary>
        /// Determines whether the specified domain contains property.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>a flag indicating whether or not the domain conains the proeprty</returns>
        public static bool ContainsProperty(this IDynamic domain, string propertyName)
        {
            // bit of smelly code because of the expando props.
            if (domain.Extension == null)
            {
                // The JSON in Expansion is parsed lazily on first access; until Extension is set
                // back to null, later edits to Expansion are not seen.
                domain.Extension = GrasslandDynamicHelper.Deserialize(domain.Expansion);                    
            }

            // Keys are compared exactly as the dictionary stores them, so a name that differs only
            // in case counts as absent.
            if(((IDictionary<string, object>)domain.Extension).ContainsKey(propertyName))
            {
                return true;
            }
    
            return false;
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <typeparam name="T">The Type of Expected Value</typeparam>
        /// <param name="domain">The dynamic domain</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>the value of T</returns>
        public static T GetProperty<T>(this IDynamic domain, string propertyName)
        {
            // default(T) is returned when the key is absent, so an absent property and one holding
            // the default value look the same.
            if (domain.ContainsProperty(propertyName))
            {
                var currentValue = ((IDictionary<string, object>) domain.Extension)[propertyName];

                // A value of a different type, such as an ExpandoObject or a long, is turned back
                // into T by a JSON round trip, and the converted value replaces the stored one.
                if (!(currentValue is T))
                {
                    // handle json conversions
                    var json        = JsonConvert.SerializeObject(((IDictionary<string, object>)(domain.Extension))[propertyName],
                                        new JsonSerializerSettings {
                                            DefaultValueHandling = DefaultValueHandling.Ignore,
                                            NullValueHandling = NullValueHandling.Ignore
                                        });
                    ((IDictionary<string, object>)(domain.Extension))[propertyName] = JsonConvert.DeserializeObject<T>(json);
                }

                // A stored null leaves this cast throwing if T is a value type.
                return (T)((IDictionary<string, object>)(domain.Extension))[propertyName];
            }

            return default (T);
        }

       /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="item">The item.</param>
        public static void SetProperty(this IDynamic domain, string propertyName, object item)
        {
            // ContainsProperty is called first to ensure Extension is loaded, even when the set is
            // a plain add.
            if (domain.ContainsProperty(propertyName))
            {
                ((IDictionary<string, object>)(domain.Extension))[propertyName] = item;                
            }
            else
            {
                ((IDictionary<string, object>)(domain.Extension)).Add(propertyName, item);                    
            }
        }

        /// <summary>
        /// Removes the property.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="propertyName">Name of the property.</param>
        public static void RemoveProperty(this IDynamic domain, string propertyName)
        {
            // Removing a key that is not present does nothing.
            if (domain.ContainsProperty(propertyName))
            {
                ((IDictionary<string, object>)(domain.Extension)).Remove(propertyName);
            }
        }
        
    }
}
