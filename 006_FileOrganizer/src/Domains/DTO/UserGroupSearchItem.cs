/*
 * Describes a search result that is either a user or a group, as flagged by IsGroup, with a slot
 * for each kind of object.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains.DTO
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    public class UserGroupSearchItem : GrasslandEntity
    {
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool IsGroup { get; set; }
        /// <summary>
        /// Has no DataMember and is computed from IsGroup on each read, so the two flags are always
        /// opposites.
        /// </summary>
        public bool IsUser { get { return !IsGroup; } }
        [DataMember]
        public NorrilorUser NorrilorUser { get; set; }
        [DataMember]
        public UserGroup UserGroup { get; set; }
    }
}
