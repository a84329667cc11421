/*
 * Models a work order document tied to a bill of material, with its lines, worksheets, quantity
 * and status as data-contract members. The WorkOrderLines setter moves a CollectionChanged handler
 * onto whatever collection it receives. That handler reports new unsaved lines and removed lines
 * to the entity handler under the property name "WorkOrderLines". The constructor assigns through
 * that setter, so a fresh order is tracked from the start.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Specialized;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// DocumentIdFormat pads the number to five digits, so 42 becomes "WO 00042"; RevisionFormat
    /// turns revision 3 into "-03".
    /// </summary>
    [UIPresentation(Color = "SaddleBrown", ShortName = "WO")]
    [Document(Name = "Work Order", DocumentTypeName = "WorkOrder", DocumentIdFormat ="WO {0:D5}",RevisionFormat ="-{0:D2}")]
    [AutoDataContract, AutoNotifyPropertyChanged,DataContract]
    public class WorkOrder : GrasslandDocumentable
    {
        public WorkOrder()
        {
            this.WorkSheets = new TrackableCollection<WorkSheet>();
            // Only WorkOrderLines is subscribed, by its setter, which moves the handler onto each
            // collection it is given; changes to WorkSheets are not reported to the entity handler.
            this.WorkOrderLines = new TrackableCollection<WorkOrderLine>();
        }

        /// <summary>
        /// Only Add and Remove are handled; Replace, Move and Reset pass through without recording
        /// anything.
        /// </summary>
        private void WorkOrderLines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Lines with a nonzero Id are skipped, so adding back a line that already has
                    // an Id is not recorded as an addition.
                    e.NewItems.OfType<WorkOrderLine>().Where(x => x.Id == 0).ToList().ForEach(x => {
                        this.EntityHandler.RecordAdditionToCollectionProperties("WorkOrderLines", x);
                    });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removals are recorded whatever the Id, including lines that never got one.
                    e.OldItems.OfType<WorkOrderLine>().ToList().ForEach(x =>
                    {
                        this.EntityHandler.RecordRemovalFromCollectionProperties("WorkOrderLines", x);
                    });
                    break;
            }
        }

        BillOfMaterial _BillOfMaterial; int _BillOfMaterialId; [DataMember]
        public int BillOfMaterialId { get => _BillOfMaterialId; set => _BillOfMaterialId = value; }

        [DataMember]
        public BillOfMaterial BillOfMaterial { get => _BillOfMaterial; set => _BillOfMaterial = value; }

        TrackableCollection<WorkOrderLine> _WorkOrderLines ;
        [DataMember]
        public TrackableCollection<WorkOrderLine> WorkOrderLines
        {
            get => _WorkOrderLines;
            set
            {
                // Unhooking the old collection first stops a replaced collection from still
                // reporting into this order. Assigning the same instance unhooks and then rehooks
                // it, which leaves one subscription.
                if (_WorkOrderLines != null) _WorkOrderLines.CollectionChanged -= WorkOrderLines_CollectionChanged;
                _WorkOrderLines = value;
                if (value != null) value.CollectionChanged += WorkOrderLines_CollectionChanged;
            }
        }

        string _ReferenceID; [DataMember]
        public string ReferenceID { get => _ReferenceID; set => _ReferenceID = value; }

        string _BOMID;      [DataMember]
        public string BOMID { get => _BOMID; set => _BOMID = value; }

        string _BillOfMaterialReferenceID; [DataMember]
        public string BillOfMaterialReferenceID { get => _BillOfMaterialReferenceID; set => _BillOfMaterialReferenceID = value; }

        int _Quantity;      [DataMember]
        public int Quantity { get => _Quantity; set => _Quantity = value; }

        string _ProductName; [DataMember]
        public string ProductName { get => _ProductName; set => _ProductName = value; }

        WorkOrderStatus _Status; [DataMember]
        public WorkOrderStatus Status { get => _Status; set => _Status = value; }

        TrackableCollection<WorkSheet> _WorkSheets; [DataMember]
        public TrackableCollection<WorkSheet> WorkSheets { get => _WorkSheets; set => _WorkSheets = value; }
    }
}
