using Grassland.Declarative;
using Grassland.Domain;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains
{
    /// <summary>
    /// Self-referencing group unit: each unit may link to a parent and a child unit of the same
    /// type, forming a chain that Entity Framework maps through the ForeignKey
    /// attributes.
    /// </summary>
    [DataContract]
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [DataContextName(Name = "FileOrganizerData")]
    public class FileOrganizerGroupUnit : GrasslandStandardEntity
    {
        [DataMember]
        public string Format { get; set; }

        [DataMember]
        public string ReferenceName { get; set; }

        /// <summary>
        /// Nullable, so a unit at the head of the chain has no parent.
        /// </summary>
        [DataMember]
        [ForeignKey("Parent")]
        public int? ParentId { get; set; }

        [DataMember]
        public virtual FileOrganizerGroupUnit Parent { get; set; }

        /// <summary>
        /// Nullable, so the last unit in the chain has no child.
        /// </summary>
        [DataMember]
        [ForeignKey("Child")]
        public int? ChildId { get; set; }

        [DataMember]
        public virtual FileOrganizerGroupUnit Child { get; set; }

        [DataMember]
        public GroupBy GroupBy { get; set; }
    }
}
