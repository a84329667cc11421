/*
 * Holds one line of a work order: item code, name, unit and quantity, with links to its work order
 * and an optional bill-of-material line, all as data-contract members. The constructor starts both
 * the issue-note and the return-note line collections empty, so callers can add to them without a
 * null check. Unlike WorkOrder.WorkOrderLines, these setters attach no change handler.
 */
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract, AutoNotifyPropertyChanged,DataContract]
    public class WorkOrderLine : GrasslandStandardEntity
    {
        public WorkOrderLine()
        {
            this.MaterialIssueNoteLines = new TrackableCollection<MaterialIssueNoteLine>();
            this.MaterialReturnNoteLines = new TrackableCollection<MaterialReturnNoteLine>();
        }

        /// <summary>
        /// No and Order are separate nullable integers; nothing here fills them or keeps them in
        /// step.
        /// </summary>
        int? _No;      [DataMember]
        public int? No { get => _No; set => _No = value; }

        int? _Order;      [DataMember]
        public int? Order { get => _Order; set => _Order = value; }

        string _ItemCode; [DataMember]
        public string ItemCode { get => _ItemCode; set => _ItemCode = value; }

        string _Name; [DataMember]
        public string Name { get => _Name; set => _Name = value; }

        string _Unit; [DataMember]
        public string Unit { get => _Unit; set => _Unit = value; }

        double? _Quantity;      [DataMember]
        public double? Quantity { get => _Quantity; set => _Quantity = value; }

        /// <summary>
        /// The nullable id lets a line exist without a bill-of-material line. WorkOrderId, by
        /// contrast, is a plain int that stays 0 until set.
        /// </summary>
        int? _BillOfMaterialLineId; [DataMember]
        public int? BillOfMaterialLineId { get => _BillOfMaterialLineId; set => _BillOfMaterialLineId = value; }

        BillOfMaterialLine _BillOfMaterialLine; [DataMember]
        public BillOfMaterialLine BillOfMaterialLine { get => _BillOfMaterialLine; set => _BillOfMaterialLine = value; }

        int _WorkOrderId;      [DataMember]
        public int WorkOrderId { get => _WorkOrderId; set => _WorkOrderId = value; }

        WorkOrder _WorkOrder;      [DataMember]
        public WorkOrder WorkOrder { get => _WorkOrder; set => _WorkOrder = value; }

        TrackableCollection<MaterialIssueNoteLine> _MaterialIssueNoteLines; [DataMember]
        public TrackableCollection<MaterialIssueNoteLine> MaterialIssueNoteLines { get => _MaterialIssueNoteLines; set => _MaterialIssueNoteLines = value; }

        TrackableCollection<MaterialReturnNoteLine> _MaterialReturnNoteLines; [DataMember]
        public TrackableCollection<MaterialReturnNoteLine> MaterialReturnNoteLines { get => _MaterialReturnNoteLines; set => _MaterialReturnNoteLines = value; }
    }
}
