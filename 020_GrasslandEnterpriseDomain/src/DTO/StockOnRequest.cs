/*
 * Describes a request for stock. It records when the request was made, the work order, sales
 * order, purchase requisition and requisition line behind it, the stock unit, a document link, a
 * reference, the item code and the name. All of these are data contract members.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [DataContract]
    public class StockOnRequest : GrasslandStandardEntity
    {
        [DataMember]
        public DateTime RequestedOn
        {
            get; set;
        }

        /// <summary>
        /// The four order and requisition references are separate properties with no check between
        /// them, so any of them may be null on a request.
        /// </summary>
        [DataMember]
        public WorkOrder WorkOrder
        {
            get; set;
        }

        [DataMember]
        public SalesOrder SalesOrder
        {
            get; set;
        }

        [DataMember]
        public PurchaseRequisition PurchaseRequisition
        {
            get; set;
        }

        [DataMember]
        public PurchaseRequisitionLine PurchaseRequisitionLine
        {
            get; set;
        }

        [DataMember]
        public StockUnit StockUnit
        {
            get; set;
        }

        [DataMember]
        public EntityLink Document
        {
            get; set;
        }

        [DataMember]
        public string Reference
        {
            get; set;
        }

        [DataMember]
        public string ItemCode
        {
            get; set;
        }

        [DataMember]
        public string Name
        {
            get; set;
        }

        /// <summary>
        /// The parameterless constructor sets nothing, so every property keeps its default and
        /// RequestedOn starts as DateTime.MinValue.
        /// </summary>
        public StockOnRequest()
        {
        }
    }
}
