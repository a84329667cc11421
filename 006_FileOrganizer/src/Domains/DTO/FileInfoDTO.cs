using Grassland.Foundation;
using System;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains.DTO
{
    /// <summary>
    /// Size and last write time of a file on the server.
    /// </summary>
    [DataContract]
    public class FileInfoDTO : GrasslandEntity
    {
        [DataMember]
        public long FileLength { get; set; }
        [DataMember]
        public DateTime LastUpdated { get; set; }
    }
}
