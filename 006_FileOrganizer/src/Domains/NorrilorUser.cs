/*
 * Defines an auditable user entity with a username, a Name marked as its item identifier, and a
 * UserGroups collection that the constructor creates empty, so a new user never starts with a null
 * group list.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains
{
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [DataContract]
    [DataContextName(Name = "FileOrganizerData")]
    public class NorrilorUser : GrasslandAuditable
    {
        public NorrilorUser()
        {
            UserGroups = new TrackableCollection<UserGroup>();
        }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        [ItemIdentifier]
        public string Name { get; set; }

        [DataMember]
        public virtual TrackableCollection<UserGroup> UserGroups { get; set; }
    }
}
