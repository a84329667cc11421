/*
 * Data contract for one material process, holding the ids of the indirect issue note, issue note,
 * return note and work sheet it concerns, plus its type; each id is zero until set.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO.Material{
    [DataContract]
    [AutoDataContract]
    public class MaterialProcessDTO : GrasslandEntity{
        [DataMember]
        public int InDirectMaterialIssueNoteId { get; set; } = default(int);
        [DataMember]
        public int MaterialIssueNoteId { get; set; } = default(int);
        [DataMember]
        public int MaterialReturnNoteId { get; set; } = default(int);
        [DataMember]
        public int WorkSheetId { get; set; } = default(int);
        [DataMember]
        public MaterialProcessType Type { get; set; } = default(MaterialProcessType);
    }
}
