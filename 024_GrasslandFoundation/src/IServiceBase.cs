/*
 * Full entity service that fetches an entity by nullable int id or string id with include paths.
 * It submits a model and gets an entity back, and runs a paged QueryModel query.
 */
namespace Grassland.Foundation
{
    using System.Linq.Expressions;
    using Grassland.Foundation.DTO;

    public interface IServiceBase<T> : ICollectionService<T>, IDeleteService<T>
        where T : GrasslandEntity, new()
    {
        T GetItemById(int? id, params string[] includes);
        T GetItem(string id, params string[] includes);
        T Submit(T model);
        IResultSet<T> Query(QueryModel query);
    }
}
