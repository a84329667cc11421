/*
 * Links one file organizer configuration to a user or user group and the access right granted, as
 * a data contract in the FileOrganizerData context. Each link is held as both a foreign-key id and
 * a navigation property.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains
{
    [DataContract, AutoNotifyPropertyChanged, AutoDataContract]
    [DataContextName(Name = "FileOrganizerData")]
    public class AccessControlDetail : GrasslandStandardEntity
    {
        [DataMember]
        public int FileOrganizerConfigurationId { get; set; }

        [DataMember]
        public FileOrganizerConfiguration FileOrganizerConfiguration { get; set; }

        /// <summary>
        /// Nullable, like UserGroupId, so a row may name a user, a group or both; nothing here
        /// enforces a choice.
        /// </summary>
        [DataMember]
        public int? NorrilorUserId { get; set; }

        [DataMember]
        public virtual NorrilorUser NorrilorUser { get; set; }

        [DataMember]
        public int? UserGroupId { get; set; }

        [DataMember]
        public virtual UserGroup UserGroup { get; set; }

        [DataMember]
        public int AccessRightId { get; set; }

        [DataMember]
        public virtual AccessRight AccessRight { get; set; }
    }
}
