/*
 * Describes a worksheet document under a work order, with planned, produced and balance
 * quantities, a status and an optional store, each a plain data-contract property.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// The ID format gives "WS 00007" for number 7, and a revision of 2 appends "-02".
    /// </summary>
    [Document(Name = "Work Sheet", DocumentTypeName = "WorkSheet", DocumentIdFormat ="WS {0:D5}",RevisionFormat ="-{0:D2}")]
    [AutoNotifyPropertyChanged,UIPresentation(Color = "MediumPurple",ShortName = "WS")]
    [AutoDataContract,DataContract]
    public class WorkSheet : GrasslandDocumentable
    {
        double _QuantityProduced; [DataMember]
        public double QuantityProduced { get => _QuantityProduced; set => _QuantityProduced = value; }

        /// <summary>
        /// The balance is stored as given; no code here derives it from Quantity or
        /// QuantityProduced.
        /// </summary>
        double _QuantityBalance; [DataMember]
        public double QuantityBalance { get => _QuantityBalance; set => _QuantityBalance = value; }

        double _Quantity; [DataMember]
        public double Quantity { get => _Quantity; set => _Quantity = value; }

        int _WorkOrderId;      [DataMember]
        public int WorkOrderId { get => _WorkOrderId; set => _WorkOrderId = value; }

        WorkOrder _WorkOrder;      [DataMember]
        public WorkOrder WorkOrder { get => _WorkOrder; set => _WorkOrder = value; }

        /// <summary>
        /// The DataMember attribute applies to the property, so the contract member is named WOID
        /// even though its backing field is _Number.
        /// </summary>
        string _Number; [DataMember]
        public string WOID { get => _Number; set => _Number = value; }

        /// <summary>
        /// An unset status is Open, the member with value 0.
        /// </summary>
        WorkSheetStatus _Status; [DataMember]
        public WorkSheetStatus Status { get => _Status; set => _Status = value; }

        int? _StoreId; [DataMember]
        public int? StoreId { get => _StoreId; set => _StoreId = value; }

        Store _Store;      [DataMember]
        public Store Store { get => _Store; set => _Store = value; }
    }
}
