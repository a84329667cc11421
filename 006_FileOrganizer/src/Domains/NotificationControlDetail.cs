/*
 * Stores one notification setting as a NotificationType together with an SMS number and an email
 * address, each serialized as a data member of a standard entity.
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
    public class NotificationControlDetail : GrasslandStandardEntity
    {
        [DataMember]
        public NotificationType Type { get; set; }

        [DataMember]
        public string SMSNumber { get; set; }

        [DataMember]
        public string EmailAddress { get; set; }
    }
}
