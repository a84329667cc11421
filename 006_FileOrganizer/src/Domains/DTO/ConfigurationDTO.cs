using Grassland.Domain;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains.DTO
{
    /// <summary>
    /// A gateway as sent to clients: its folder, grouping chain and what the current user may do.
    /// </summary>
    [DataContract]
    public class ConfigurationDTO : GrasslandStandardEntity
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string DestinationPath { get; set; }
        [DataMember]
        public List<GroupUnitDTO> GroupUnits { get; set; }
        [DataMember]
        public bool ReadAccess { get; set; }
        [DataMember]
        public bool WriteAccess { get; set; }
        [DataMember]
        public bool ManualVersion { get; set; }
        [DataMember]
        public bool WithWebAccess { get; set; }
        /// <summary>
        /// Set on the client: the server the gateway came from, and that it is not local.
        /// </summary>
        [DataMember]
        public string ServerName { get; set; }
        [DataMember]
        public bool IsRemote { get; set; }
    }
}
