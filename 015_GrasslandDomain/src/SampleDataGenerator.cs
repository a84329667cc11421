/*
 * Builds a sample instance of any type that has a parameterless constructor. It fills each public
 * settable property according to the property's type, using the index i, so that each index gives
 * distinct, readable test values.
 */
namespace Grassland.Domain
{
    using Grassland.Declarative;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public static class SampleDataGenerator<T>
        where T : new()
    {
        public static T Generate(int i)
        {
            // Id and State are never written, so they keep their default values on the sample.
            var excludes = new List<string> { "Id", "State" };

            // For a reference type default(T) is null, so a new instance is created; for a value
            // type, the default value is used as the instance.
            T sample = default(T) == null ? new T() : default(T);

            // The Where keeps only properties that have a public setter, because properties
            // without one cannot be given a value.
            typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty)
                .Where(x => x.GetSetMethod() != null)
                .ToList()
                .ForEach(x =>
                {
                    if (!excludes.Contains(x.Name))
                    {
                        // A string Name gets the type name plus the index padded to three digits,
                        // for example Application with i = 7 gives "Application 007".
                        if (x.Name == "Name" && x.PropertyType == typeof(string))
                        {
                            x.SetValue(sample, typeof(T).Name + " " + i.ToString("D3"), null);
                        }
                        else if (x.PropertyType == typeof(string))
                        {
                            // Any other string gets its own property name, for example Email with
                            // i = 12 gives "Email 012".
                            x.SetValue(sample, x.Name + " " + i.ToString("D3"), null);
                        }
                        else if (x.PropertyType == typeof(int))
                        {
                            x.SetValue(sample, i, null);
                        }
                        else if (x.PropertyType == typeof(double))
                        {
                            x.SetValue(sample, (double)i, null);
                        }
                        else if (x.PropertyType == typeof(decimal))
                        {
                            x.SetValue(sample, (decimal)i, null);
                        }
                        else if (x.PropertyType == typeof(DateTime))
                        {
                            // Dates get the current time. Properties of any type not matched here,
                            // such as bool or a collection, keep their default values.
                            x.SetValue(sample, DateTime.Now, null);
                        }
                    }
                });

            return sample;
        }
    }
}
