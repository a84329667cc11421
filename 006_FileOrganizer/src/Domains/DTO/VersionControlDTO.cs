/*
 * Pairs a name with a VersionControlDetail entity; both are data members, so the detail object is
 * serialized nested inside the DTO.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains.DTO
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    public class VersionControlDTO : GrasslandStandardEntity
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public VersionControlDetail VersionControlDetail { get; set; }
    }
}
