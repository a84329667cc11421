/*
 * Holds named values of any type in memory for the life of the instance. A write replaces any
 * earlier value, and a read gives the type's default when the name is missing or holds another
 * type.
 */
using Grassland.Foundation;
using System.Collections.Generic;

namespace Grassland
{
	public class RuntimeStorage : IRuntimeStorage
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		public T GetConfiguration<T>(string propertyName)
		{
			// Example: after Configure("size", 5), asking for a string returns null. A stored null
			// also yields the default.
			if (properties.ContainsKey(propertyName) && properties[propertyName] is T)
			{
				return (T)properties[propertyName];
			}
			return default(T);
		}

		public void Configure<T>(string configurationName, T value)
		{
			if (properties.ContainsKey(configurationName))
			{
				properties[configurationName] = value;
			}
			else
			{
				properties.Add(configurationName, value);
			}
		}

		public void Remove(string configurationName)
		{
			if (properties.ContainsKey(configurationName))
			{
				properties.Remove(configurationName);
			}
		}
	}
}
