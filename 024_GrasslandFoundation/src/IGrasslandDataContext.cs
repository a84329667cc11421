/*
 * Disposable data context that saves, applies changes from a dynamic item and builds typed queries
 * from strings.
 */
namespace Grassland.Foundation
{
    using System;
    using System.Linq;

    public interface IGrasslandDataContext : IDisposable
    {
        void Save();
        void ApplyChanges(dynamic item);
        IQueryable<T> CreateQuery<T>(string queryString);
    }
}
