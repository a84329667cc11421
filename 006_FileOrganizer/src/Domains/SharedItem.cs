using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains
{
    /// <summary>
    /// A file shared by link: the link names it by GUID.
    /// </summary>
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [DataContract]
    [DataContextName(Name = "FileOrganizerData")]
    public class SharedItem : GrasslandAuditable
    {
        [DataMember]
        public string GUID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Path { get; set; }
    }
}
