using FileOrganizer.Domains.DTO;
using Grassland.Foundation.DTO;
using System;

namespace FileOrganizer.Services
{
    /// <summary>
    /// The rest of IServiceBase: a ConfigurationDTO is a gateway as read by clients; gateways are
    /// written through the FileOrganizerConfiguration service.
    /// </summary>
    public partial class ConfigurationDTOService
    {
        public IResultSet<ConfigurationDTO> Query(QueryModel query) => new ResultSet<ConfigurationDTO> { List = GetCollection() };

        public ConfigurationDTO Submit(ConfigurationDTO model) => throw new NotSupportedException("Gateways are saved as FileOrganizerConfiguration.");

        public void Delete(ConfigurationDTO item) => throw new NotSupportedException("Gateways are deleted as FileOrganizerConfiguration.");
    }
}
