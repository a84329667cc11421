/*
 * Describes one line of an indirect material issue note. It holds position fields, the item code,
 * name, unit, an optional fractional quantity, a required link to its owning note and an optional
 * raw material product.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [DataContract]
    public class IndirectMaterialIssueNoteLine : GrasslandStandardEntity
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
        /// This is non-nullable, so every line carries an owning note Id, which is 0 until set.
        /// </summary>
        [DataMember]
        public int IndirectMaterialIssueNoteId { get; set; }
        [DataMember]
        public IndirectMaterialIssueNote IndirectMaterialIssueNote { get; set; }

        [DataMember]
        public int? RawMaterialId { get; set; }
        [DataMember]
        public Product RawMaterial { get; set; }
    }
}
