namespace Grassland.Foundation
{
    /// <summary>
    /// CRUD service for one entity type that also serves its collection page by page.
    /// </summary>
    public interface IAsyncServiceBase<T> : IServiceBase<T>, IAsyncCollectionService<T>
        where T : GrasslandEntity, new()
    {
    }
}
