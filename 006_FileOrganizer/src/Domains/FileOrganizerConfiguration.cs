/*
 * Defines the stored settings of one organizer: a name, a destination path, and web-access,
 * access-code, private and upload switches. It also links to a group unit, a collection of access
 * control details, and version control and notification settings.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    [DataContextName(Name = "FileOrganizerData")]
    public class FileOrganizerConfiguration : GrasslandAuditable
    {
        public FileOrganizerConfiguration()
        {
            // Starting with an empty collection lets code add access control details to a new
            // configuration without a null check.
            AccessControlDetails = new TrackableCollection<AccessControlDetail>();
        }

        #region columns

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string DestinationPath { get; set; }
        /// <summary>
        /// Nullable, so a configuration may have no group unit; by Entity Framework naming
        /// convention it is the foreign key behind FileOrganizerGroupUnit.
        /// </summary>
        [DataMember]
        public int? FileOrganizerGroupUnitId { get; set; }
        [DataMember]
        public bool WebAccess { get; set; }
        [DataMember]
        public string AccessCode { get; set; }
        [DataMember]
        public bool EnableAccessCode { get; set; }
        [DataMember]
        public bool PrivateAccess { get; set; }
        [DataMember]
        public bool EnableUpload { get; set; }

        #endregion columns

        #region navigation

        [DataMember]
        public virtual FileOrganizerGroupUnit FileOrganizerGroupUnit { get; set; }

        [DataMember]
        public virtual TrackableCollection<AccessControlDetail> AccessControlDetails { get; set; }

        [DataMember]
        public virtual VersionControlDetail VersionControlDetail { get; set; }

        [DataMember]
        public virtual NotificationControlDetail NotificationControlDetail { get; set; }

        #endregion navigation
    }
}
