namespace FileOrganizer.Services
{
    using FileOrganizer.Domains;
    using FileOrganizer.Domains.DTO;
    using Grassland.Foundation;
    using Grassland.Services;
    using Microsoft.Practices.Unity;
    using System.Collections.Generic;

    /// <summary>
    /// This class is used to provide gateway view models.
    /// </summary>
    public partial class GatewayViewModelService : ICollectionService<GatewayViewModel>, IDeleteService<GatewayViewModel>
    {
        /// <summary>
        /// Gets the collection of entities based on the given query string and includes. Additional data
        /// based on the passed in include paths will be added to all entities in the collection.
        /// </summary>
        /// <param name="query">The query string to use in the query. This can be null.</param>
        /// <param name="includes">The navigation properties to include in the item query.</param>
        /// <returns>
        /// A list of instances of the given type representing the result of the given query and includes.
        /// </returns>
        public IEnumerable<GatewayViewModel> GetCollection(string query = null, string[] includes = null)
        {
            // Nothing...
            return null;
        }
    }
}
