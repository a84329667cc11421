/*
 * Collects every type in the currently loaded assemblies that derives from
 * GrasslandStandardEntity, so those types can be offered as known types during serialization.
 */
namespace Grassland.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class ServiceKnownTypeHelper
    {
        public static IEnumerable<Type> GetKnownTypes(System.Reflection.ICustomAttributeProvider provider)
        {
            var types = new List<Type>();

            // Only assemblies that are already loaded at call time are scanned. IsSubclassOf
            // leaves out GrasslandStandardEntity itself, and GetTypes throws if an assembly's
            // types cannot be loaded.
            AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes())
                .Where(x => x.IsSubclassOf(typeof(GrasslandStandardEntity)))
                .ToList()
                .ForEach(x =>
                {
                    types.Add(x);
                });

            return types;
        }
    }
}
