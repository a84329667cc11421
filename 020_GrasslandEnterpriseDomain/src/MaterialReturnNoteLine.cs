/*
 * Describes one return line: its item code, name, unit and quantities. The owning note, an
 * optional work order line and an optional raw material are each held both as an id and as a
 * navigation reference.
 */
using System.Runtime.Serialization;

using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
  [AutoNotifyPropertyChanged]
  [AutoDataContract]
  [DataContract]
  public class MaterialReturnNoteLine : GrasslandStandardEntity
  {
    [DataMember]
    public int? No { get; set; }

    [DataMember]
    public int? Order { get; set; }

    [DataMember]
    public string ItemCode { get; set; }

    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public string Unit { get; set; }

    [DataMember]
    public double? Quantity { get; set; }

    /// <summary>
    /// 物料清册项次的Id
    /// </summary>
    [DataMember]
    public int? WorkOrderLineId { get; set; }

    /// <summary>
    /// 对应的物料清册项次
    /// </summary>
    [DataMember]
    public WorkOrderLine WorkOrderLine { get; set; }

    /// <summary>
    /// This is non-nullable, so each line always carries an owning note id, which is 0 until it is
    /// assigned.
    /// </summary>
    [DataMember]
    public int MaterialReturnNoteId { get; set; }

    [DataMember]
    public MaterialReturnNote MaterialReturnNote { get; set; }

    [DataMember]
    public double? QuantityRequired { get; set; }

    [DataMember]
    public double? QuantityIssued { get; set; }

    [DataMember]
    public int? RawMaterialId { get; set; }

    [DataMember]
    public Product RawMaterial { get; set; }

    /// <summary>
    /// Falls back to an empty string when RawMaterial is null, so callers never receive null. It
    /// has no setter and no DataMember attribute.
    /// </summary>
    public string RawMaterialName
    {
      get
      {
        if (this.RawMaterial != null)
        {
          return this.RawMaterial.Name;
        }

        return string.Empty;
      }
    }
  }
}
