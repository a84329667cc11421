using System.Collections.Generic;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// A node of the category tree: a category without ParentCategory_Id is a root (the tree is
    /// set up in EnterpriseContext.OnModelCreating).
    /// </summary>
    [AutoNotifyPropertyChanged, AutoDataContract]
    public class ProductCategory : GrasslandAuditable
    {
        public ProductCategory()
        {
            this.ChildCategories = new List<ProductCategory>();
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int? ParentCategory_Id { get; set; }

        [DataMember]
        public virtual ProductCategory ParentCategory { get; set; }

        [DataMember]
        public virtual ICollection<ProductCategory> ChildCategories { get; set; }
    }
}
