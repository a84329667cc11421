using FileOrganizer.Domains.DTO;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;

namespace FileOrganizer.Services
{
    /// <summary>
    /// The rest of IServiceBase: an AccessControlDTO is the access list of one gateway, read by its id
    /// and saved by Submit; it is not listed, queried or deleted on its own.
    /// </summary>
    public partial class AccessControlDTOService
    {
        public AccessControlDTO GetItemById(int? id, params string[] includes) => GetItem(id?.ToString(), includes);

        public IEnumerable<AccessControlDTO> GetCollection(string query = null, params string[] includes) =>
            throw new NotSupportedException("An access list is read per gateway.");

        public IResultSet<AccessControlDTO> Query(QueryModel query) => throw new NotSupportedException("An access list is read per gateway.");

        public void Delete(AccessControlDTO item) => throw new NotSupportedException("An access list goes with its gateway.");
    }
}
