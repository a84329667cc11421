using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// One attribute of a ProductTemplateAttributeGroup; sort order held as text like the group's.
    /// </summary>
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public class ProductTemplateAttribute : GrasslandStandardEntity
    {
        [DataMember]
        public string SortOrder { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
