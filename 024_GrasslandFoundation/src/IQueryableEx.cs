/*
 * String-based query helpers for IQueryable<T>. Each method checks whether the source is an Entity
 * Framework ObjectQuery<T> and, if so, calls the matching ObjectQuery builder method with the
 * given Entity SQL text. Any other source comes back unchanged, and the string arguments are then
 * ignored.
 */
using System.Data.Entity.Core.Objects;
using System.Linq;

using System.Data.Entity;
using System.Data.Entity.Core;

namespace Grassland.Foundation
{
    public static class IQueryableEx
    {        
        public static IQueryable<T> Include<T>(this IQueryable<T> source, string path) where T : class
        {
            // The as-cast gives null for any other IQueryable, such as an in-memory source, which
            // sends it to the fallback return.
            ObjectQuery<T> objectQuery = source as ObjectQuery<T>;
            if (objectQuery != null)
            {
                return objectQuery.Include(path);
            }
            return source;
        }

        /// <summary>
        /// The predicate is Entity SQL text, in which ObjectQuery names the current row "it" by
        /// default, as in "it.Id &gt; 5".
        /// </summary>
        public static IQueryable<T> Where<T>(this IQueryable<T> source, string predicate) where T : class
        {
            ObjectQuery<T> objectQuery = source as ObjectQuery<T>;
            if (objectQuery != null)
            {                
                return objectQuery.Where(predicate);
            }
            return source;
        }

        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, string keys) where T : class
        {
            ObjectQuery<T> objectQuery = source as ObjectQuery<T>;
            if (objectQuery != null)
            {                
                return objectQuery.OrderBy(keys);
            }
            return source;
        }

        /// <summary>
        /// ObjectQuery.Skip takes the ordering keys along with the count, because Entity SQL skips
        /// rows only over a sorted result.
        /// </summary>
        public static IQueryable<T> Skip<T>(this IQueryable<T> source, string keys, string count) where T : class
        {
            ObjectQuery<T> objectQuery = source as ObjectQuery<T>;
            if (objectQuery != null)
            {                
                return objectQuery.Skip(keys, count);
            }
            return source;
        }

        /// <summary>
        /// The count is Entity SQL text, so it may be a literal such as "10" or a parameter
        /// reference.
        /// </summary>
        public static IQueryable<T> Top<T>(this IQueryable<T> source, string count) where T : class
        {
            ObjectQuery<T> objectQuery = source as ObjectQuery<T>;
            if (objectQuery != null)
            {                
                return objectQuery.Top(count);
            }
            return source;
        }
    }
}
