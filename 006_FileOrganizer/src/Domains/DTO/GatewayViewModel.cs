/*
 * Carries a gateway's id and name together with the id, name and address of its server; each
 * property is a data member, so all five are serialized.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains.DTO
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    public class GatewayViewModel : GrasslandEntity
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string ServerName { get; set; }
        [DataMember]
        public int ServerId { get; set; }
        [DataMember]
        public string ServerAddress { get; set; }
    }
}
