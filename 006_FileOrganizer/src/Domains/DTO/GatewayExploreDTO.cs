/*
 * Sends one gateway's Id and Name together with its root directory tree; each marked member is
 * part of the serialized data contract.
 */
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Foundation;

using FileOrganizer.WebModels;

namespace FileOrganizer.Domains.DTO
{
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    public class GatewayExploreDTO : GrasslandEntity
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public NorrilorDirectory Content { get; set; }
    }
}
