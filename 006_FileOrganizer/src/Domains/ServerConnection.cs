/*
 * Holds an auditable server connection record with a name, an IP address, a username and password,
 * an Anonymous flag, a server code and a ConnectionStatus value. Every field is a serialized data
 * member with no logic of its own.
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
    public class ServerConnection : GrasslandAuditable
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public bool Anonymous { get; set; }

        [DataMember]
        public string ServerCode { get; set; }

        [DataMember]
        public ConnectionStatus Status { get; set; }
    }
}
