using Grassland.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;

namespace Grassland.Services
{
    /// <summary>
    /// The rest of IServiceBase for the one access configuration of the application: every id
    /// gives the same collection, and it cannot be deleted.
    /// </summary>
    public partial class AccessConfigurationCollectionDTOService
    {
        public AccessConfigurationCollectionDTO GetItemById(int? id, string[] includes = null)
        {
            return this.GetItem(id?.ToString(), includes);
        }

        public IEnumerable<AccessConfigurationCollectionDTO> GetCollection(string query = null, params string[] includes)
        {
            return new List<AccessConfigurationCollectionDTO>() { this.GetItem(null, includes) };
        }

        public IResultSet<AccessConfigurationCollectionDTO> Query(QueryModel query)
        {
            var list = this.GetCollection();

            return new ResultSet<AccessConfigurationCollectionDTO>() { List = list, CurrentPage = 0, PageSize = 0, TotalItems = 1 };
        }

        public void Delete(AccessConfigurationCollectionDTO item)
        {
            throw new NotSupportedException("The access configuration cannot be deleted.");
        }
    }
}
