// Stand-in for AutoMapper's old static API (AutoMapper.Mapper, before AutoMapper 5): maps are
// configured with Mapper.CreateMap (or in a Profile added with Mapper.AddProfile) and applied with
// Mapper.Map. A map copies each writable destination property from the source property of the same
// name (or, flattened, from a path such as Branch.Name for BranchName), unless ForMember configured
// it; values are mapped again where a map exists, collections are rebuilt element by element, and
// enums, strings and other convertible values are converted.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace AutoMapper
{
    public static class Mapper
    {
        private static readonly ConcurrentDictionary<Tuple<Type, Type>, TypeMap> maps = new ConcurrentDictionary<Tuple<Type, Type>, TypeMap>();
        private static readonly ConcurrentDictionary<Tuple<Type, string>, PropertyInfo[]> sourcePaths = new ConcurrentDictionary<Tuple<Type, string>, PropertyInfo[]>();

        public static IMappingExpression<TSource, TDestination> CreateMap<TSource, TDestination>()
        {
            var map = new TypeMap();
            maps[Tuple.Create(typeof(TSource), typeof(TDestination))] = map;
            return new MappingExpression<TSource, TDestination>(map);
        }

        public static void AddProfile<TProfile>() where TProfile : Profile, new()
        {
            new TProfile().Configure();
        }

        /// <summary>Maps the source, by the map of its runtime type, onto a new TDestination.</summary>
        public static TDestination Map<TDestination>(object source)
        {
            return (TDestination)MapValue(source, typeof(TDestination));
        }

        private static object MapValue(object value, Type destinationType)
        {
            if (value == null)
            {
                return destinationType.IsValueType && Nullable.GetUnderlyingType(destinationType) == null
                    ? Activator.CreateInstance(destinationType) : null;
            }

            var sourceType = value.GetType();
            var map = FindMap(sourceType, destinationType);
            if (map != null) return MapObject(value, map, destinationType);

            var elementType = destinationType == typeof(string) ? null : ElementType(destinationType);
            if (elementType != null && value is IEnumerable items && CollectionType(destinationType, elementType) != null)
            {
                return MapCollection(items, destinationType, elementType);
            }

            if (destinationType.IsInstanceOfType(value)) return value;

            var target = Nullable.GetUnderlyingType(destinationType) ?? destinationType;
            if (target == typeof(string)) return value.ToString();
            if (target.IsEnum)
            {
                return value is string text ? Enum.Parse(target, text, true) : Enum.ToObject(target, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            throw new AutoMapperMappingException("Missing type map configuration: " + sourceType.FullName + " -> " + destinationType.FullName + ".");
        }

        // The map of the source type or, failing that, of its nearest base type.
        private static TypeMap FindMap(Type sourceType, Type destinationType)
        {
            for (var type = sourceType; type != null; type = type.BaseType)
            {
                TypeMap map;
                if (maps.TryGetValue(Tuple.Create(type, destinationType), out map)) return map;
            }
            return null;
        }

        private static object MapObject(object source, TypeMap map, Type destinationType)
        {
            var destination = Activator.CreateInstance(destinationType, true);
            foreach (var property in Properties(destinationType).Where(x => x.GetSetMethod() != null))
            {
                object value;
                Func<object, object> custom;
                if (map.Members.TryGetValue(property.Name, out custom))
                {
                    value = custom(source);
                }
                else
                {
                    var path = sourcePaths.GetOrAdd(Tuple.Create(source.GetType(), property.Name), x => SourcePath(x.Item1, x.Item2));
                    if (path == null) continue;
                    value = source;
                    foreach (var step in path)
                    {
                        value = step.GetValue(value);
                        if (value == null) break;
                    }
                }
                property.SetValue(destination, MapValue(value, property.PropertyType));
            }
            return destination;
        }

        private static object MapCollection(IEnumerable items, Type destinationType, Type elementType)
        {
            var mapped = items.Cast<object>().Select(x => MapValue(x, elementType)).ToList();
            if (destinationType.IsArray)
            {
                var array = Array.CreateInstance(elementType, mapped.Count);
                for (var i = 0; i < mapped.Count; i++) array.SetValue(mapped[i], i);
                return array;
            }
            var collectionType = CollectionType(destinationType, elementType);
            var collection = Activator.CreateInstance(collectionType, true);
            var add = collectionType.GetMethod("Add", new[] { elementType });
            foreach (var item in mapped) add.Invoke(collection, new[] { item });
            return collection;
        }

        // The type to build for a destination collection: the array or concrete type itself when it
        // has Add(element), List<element> for an interface it implements; null when none fits.
        private static Type CollectionType(Type destinationType, Type elementType)
        {
            if (destinationType.IsArray) return destinationType;
            if (destinationType.IsInterface || destinationType.IsAbstract)
            {
                var list = typeof(List<>).MakeGenericType(elementType);
                return destinationType.IsAssignableFrom(list) ? list : null;
            }
            return destinationType.GetMethod("Add", new[] { elementType }) != null ? destinationType : null;
        }

        // The element type of an array or of a type implementing IEnumerable<T>; null otherwise.
        private static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            var enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type : type.GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0];
        }

        // The readable properties leading from the source type to the named member: the property of
        // that name, or a property whose name starts the member's name followed by the path of the rest.
        private static PropertyInfo[] SourcePath(Type sourceType, string name)
        {
            var readable = Properties(sourceType).Where(x => x.GetGetMethod() != null).ToList();
            var exact = readable.FirstOrDefault(x => x.Name == name);
            if (exact != null) return new[] { exact };
            foreach (var property in readable.Where(x => name.Length > x.Name.Length && name.StartsWith(x.Name, StringComparison.Ordinal)))
            {
                var rest = SourcePath(property.PropertyType, name.Substring(property.Name.Length));
                if (rest != null) return new[] { property }.Concat(rest).ToArray();
            }
            return null;
        }

        // Public instance properties without indexers; one per name, as the most derived type declares it.
        private static IEnumerable<PropertyInfo> Properties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.GetIndexParameters().Length == 0)
                .GroupBy(x => x.Name)
                .Select(g => g.OrderByDescending(x => Depth(x.DeclaringType)).First());
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            for (; type != null; type = type.BaseType) depth++;
            return depth;
        }
    }

    /// <summary>The configured members of one source/destination map: destination member name to
    /// the function that gives its value from the source.</summary>
    internal sealed class TypeMap
    {
        public ConcurrentDictionary<string, Func<object, object>> Members { get; } = new ConcurrentDictionary<string, Func<object, object>>();
    }

    [Serializable]
    public class AutoMapperMappingException : Exception
    {
        public AutoMapperMappingException(string message) : base(message)
        {
        }
    }
}
