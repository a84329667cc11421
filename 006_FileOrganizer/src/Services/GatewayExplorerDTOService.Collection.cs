using FileOrganizer.Domains.DTO;
using System;
using System.Collections.Generic;

namespace FileOrganizer.Services
{
    /// <summary>
    /// The rest of IServiceBase: a gateway folder is explored by Query or GetItem, not listed.
    /// </summary>
    public partial class GatewayExplorerDTOService
    {
        public IEnumerable<GatewayExploreDTO> GetCollection(string query = null, params string[] includes) =>
            throw new NotSupportedException("A gateway folder is explored by Query.");
    }
}
