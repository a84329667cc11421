using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using FileOrganizer.Domains.DTO;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Server Gateway Added Event
    /// </summary>
    public class ServerGatewayAddedEvent : CompositePresentationEvent<List<ConfigurationDTO>> { }
}
