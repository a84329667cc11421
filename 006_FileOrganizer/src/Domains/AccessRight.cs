/*
 * A named access right: its overall type plus limited read and write settings, carried as a data
 * contract in the FileOrganizerData context, with audit fields from its base.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains
{
    [DataContract, AutoNotifyPropertyChanged, AutoDataContract]
    [DataContextName(Name = "FileOrganizerData")]
    public class AccessRight : GrasslandAuditable
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public AccessRightType Type { get; set; }

        [DataMember]
        public LimitedReadAccess ReadAccess { get; set; }

        [DataMember]
        public LimitedWriteAccess WriteAccess { get; set; }
    }
}
