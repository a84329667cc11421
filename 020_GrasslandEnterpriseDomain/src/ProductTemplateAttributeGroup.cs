/*
 * Groups product template attributes under an optional product category, giving the group a name
 * and a text sort order; all members are exposed as data contract members.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public class ProductTemplateAttributeGroup : GrasslandStandardEntity
    {
        [DataMember]
        public int? ProductCategoryId { get; set; }

        [DataMember]
        public ProductCategory ProductCategory { get; set; }

        [DataMember]
        public string SortOrder { get; set; }

        [DataMember]
        public String Name { get; set; }

        /// <summary>
        /// Attributes belonging to this group; the collection is not created here, so it can be
        /// null on a new instance.
        /// </summary>
        [DataMember]
        public TrackableCollection<ProductTemplateAttribute> Attributes { get; set; }
    }
}
