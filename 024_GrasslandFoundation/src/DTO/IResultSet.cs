/*
 * Read-only page of query results: page size, current page, total item count and the items.
 */
namespace Grassland.Foundation.DTO
{
    using System.Collections.Generic;

    public interface IResultSet<out T>
        where T : GrasslandEntity
    {
        int PageSize { get; }
        int CurrentPage { get; }
        int TotalItems { get; }
        IEnumerable<T> List { get; }
    }
}
