/*
 * Carries one suggested name as a data member, on top of whatever GrasslandEntity provides.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains.DTO
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    public class ReferenceSuggestionDTO : GrasslandEntity
    {
        [DataMember]
        public string Name { get; set; }
    }
}
