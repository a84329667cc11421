/*
 * Extends the collection and delete contracts with paged retrieval and a matching count.
 */
using System.Collections.Generic;

namespace Grassland.Foundation
{
    public interface IAsyncCollectionService<T> : ICollectionService<T>, IDeleteService<T> where T : GrasslandEntity, new()
    {
        IEnumerable<T> GetAsyncCollection(int startIndex, int size, string query = null, string[] includes = null);

        /// <summary>
        /// Accepts the same optional query as the paged fetch.
        /// </summary>
        int GetAsyncCollectionCount(string query = null);
    }
}
