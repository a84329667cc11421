/*
 * One audited action: the user who did it, the configuration it touched, the request details,
 * path, action text and log type, serialized in the FileOrganizerData context.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains
{
    [DataContract, AutoNotifyPropertyChanged, AutoDataContract]
    [DataContextName(Name = "FileOrganizerData")]
    public class AuditLog : GrasslandAuditable
    {
        [DataMember]
        public int? NorrilorUserId { get; set; }

        [DataMember]
        public virtual NorrilorUser NorrilorUser { get; set; }

        /// <summary>
        /// Not a data member, so it is not serialized; it returns an empty string instead of null
        /// when there is no user or the navigation isn't loaded.
        /// </summary>
        public string NorrilorUserName
        {
            get
            {
                if (this.NorrilorUser != null)
                    return this.NorrilorUser.Name;
                return string.Empty;
            }
        }

        [DataMember]
        public int? GatewayId { get; set; }

        /// <summary>
        /// Typed as FileOrganizerConfiguration and keyed by the nullable GatewayId, so an entry may
        /// have no configuration.
        /// </summary>
        [DataMember]
        public FileOrganizerConfiguration Gateway { get; set; }

        [DataMember]
        public string RequestInformation { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public AuditLogType Type { get; set; }
    }
}
