/*
 * Pairs a name with a NotificationControlDetail entity; both are data members, so the detail
 * object is serialized nested inside the DTO.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains.DTO
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    public class NotificationControlDTO : GrasslandStandardEntity
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public NotificationControlDetail NotificationControlDetail { get; set; }
    }
}
