/*
 * Serializable entity that ties a product, by id and by reference, to a Relevancy weight and a
 * free-text remark; ProductId is non-nullable.
 */
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
  [AutoDataContract]
  [AutoNotifyPropertyChanged]
  [DataContract]
  public class MaterialSubstitution : GrasslandStandardEntity
  {
    [DataMember]
    public int ProductId { get; set; }

    [DataMember]
    public Product Product { get; set; }

    [DataMember]
    public double Relevancy { get; set; }

    [DataMember]
    public string Remark { get; set; }
  }
}
