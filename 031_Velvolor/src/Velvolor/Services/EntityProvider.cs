namespace Velvolor.Services
{
    using Velvolor.Foundation;
    using Velvolor.Foundation.DTO;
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
                            
                            var list = assembly.GetExportedTypes().Where(e => e.IsSubclassOf(typeof(VelvolorEntity))).ToList();

                            var dto = assembly.GetExportedTypes().Where(e => e.IsSubclassOf(typeof(QueryModel))).ToList();

                            list.AddRange(dto);

                            return list;
                        }
                        catch
                        {
                            return new List<Type>();
                        }
                    }).ToList();

                knownTypes.RemoveAll(x => x == typeof(ResultSet<>));

                // Makes the closed ResultSet<VelvolorEntity> appear among the known types.
                knownTypes.Add(typeof(ResultSet<VelvolorEntity>));

            }

            return knownTypes;
        }

        static bool IsBaseType(Type t, Type baseType)
        {
            if (t == baseType) return true;
            if (t == typeof(object)) return false;

            return IsBaseType(t.BaseType, baseType);
        }
    }
}
