/*
 * Pairs a purchase order Id with a goods received note in one serialized data contract, so both
 * travel together in a single message.
 */
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [DataContract]
    public class GoodsReceivedNotePreparationDTO : GrasslandEntity
    {
        /// <summary>
        /// 采购订单ID
        /// </summary>
        [DataMember]
        public int PurchaseOrderId { get; set; }
        /// <summary>
        /// 采购单数据传输模型
        /// </summary>
        [DataMember]
        public GoodsReceivedNote GoodsReceivedNote { get; set; }
    }
}
