/*
 * Service that adds fetching a collection, with an optional query and include paths, to deletion.
 */
namespace Grassland.Foundation
{
    using System.Collections.Generic;

    public interface ICollectionService<T> : IDeleteService<T>
        where T : GrasslandEntity, new()
    {
        IEnumerable<T> GetCollection(string query = null, params string[] includes);
    }
}
