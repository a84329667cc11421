/*
 * Disposable data container that saves changes and returns an int. It also applies changes from a
 * dynamic item to a named entity set and builds typed queries from strings.
 */
namespace Grassland.Foundation
{
    using System;
    using System.Data.Entity;
    using System.Linq;

    public interface IGrasslandCompanyDataContainer : IDisposable
    {
        int SaveChanges();
        void ApplyChanges(dynamic item, string entitySetName);
        IQueryable<T> CreateQuery<T>(string queryString);
    }
}
