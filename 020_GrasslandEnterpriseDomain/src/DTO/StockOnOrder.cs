/*
 * Describes stock that is on order: the purchase order, the stock unit, a link to the source
 * document, the expected arrival, the item code and the name. All of these are serialized as data
 * contract members.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;
using System;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [DataContract]
    public class StockOnOrder : GrasslandStandardEntity
    {
        [DataMember]
        public PurchaseOrder PurchaseOrder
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
        public DateTime? ExpectedArrival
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
        /// PurchaseOrderId and the PurchaseOrder object are set independently, and nothing here
        /// keeps them in step.
        /// </summary>
        [DataMember]
        public int? PurchaseOrderId
        {
            get; set;
        }
    }
}
