namespace Grassland.Services
{
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class EntityProvider
    {
        public static List<Type> knownTypes;


        /// <summary>
        /// Scans once and caches the list; assemblies loaded after the first call are never picked
        /// up.
        /// </summary>
        public static IEnumerable<Type> GetTypes()
        {
            if (knownTypes == null)
            {
                knownTypes = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(assembly =>
                    {
                        // GetExportedTypes can throw for some assemblies, such as dynamic ones;
                        // those contribute no types.
                        try
                        {
                            
                            var list = exportedTypes(assembly).Where(e => e.IsSubclassOf(typeof(GrasslandEntity))).ToList();

                            var dto = exportedTypes(assembly).Where(e => e.IsSubclassOf(typeof(QueryModel))).ToList();

                            list.AddRange(dto);

                            return list;
                        }
                        catch
                        {
                            return new List<Type>();
                        }
                    }).ToList();

                knownTypes.RemoveAll(x => x == typeof(ResultSet<>));

                // Makes the closed ResultSet<GrasslandEntity> appear among the known types.
                knownTypes.Add(typeof(ResultSet<GrasslandEntity>));

            }

            return knownTypes;
        }

        /// <summary>
        /// The same list in the form a WCF [ServiceKnownType] provider method takes.
        /// </summary>
        public static IEnumerable<Type> GetTypes(System.Reflection.ICustomAttributeProvider provider)
        {
            return GetTypes();
        }

        /// <summary>
        /// Under Mono an assembly holding a type that cannot be loaded there (a WPF type) throws
        /// instead; its other types still count.
        /// </summary>
        private static IEnumerable<Type> exportedTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(x => x != null);
            }
        }

        static bool IsBaseType(Type t, Type baseType)
        {
            if (t == baseType) return true;
            if (t == typeof(object)) return false;

            return IsBaseType(t.BaseType, baseType);
        }
    }
}
