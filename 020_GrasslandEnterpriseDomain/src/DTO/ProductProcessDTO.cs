/*
 * Data contract describing a product stock movement: the product, material and raw material ids,
 * the stock, units and linked documents, the destination store and transfer lines, and the
 * quantity and cost before and after the change. It holds no logic; callers fill the properties
 * and a data contract serializer carries them.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO{

    [DataContract]
    [AutoDataContract]
    public class ProductProcessDTO:GrasslandEntity
    {
        /// <summary>
        /// Only forwards to the base entity constructor and gives no property a starting value, so
        /// reference-typed properties begin as null.
        /// </summary>
        public ProductProcessDTO():base()
        {
        }

        [DataMember]
        public Int32 ProductId { get; set; }
        [DataMember]
        public Int32 MaterialId { get; set; }
        [DataMember]
        public Int32 RawMaterialId { get; set; }
        [DataMember]
        public Product Product { get; set; }
        [DataMember]
        public StockUnit StockUnit { get; set; }
        [DataMember]
        public EntityLink EntityLink { get; set; }
        [DataMember]
        public EntityLink BaseDoc { get; set; }
        /// <summary>
        /// Previous and New values pair up as the state before and after the process, with
        /// quantities kept as double and costs as decimal.
        /// </summary>
        [DataMember]
        public double PreviousQuantity { get; set; }
        [DataMember]
        public decimal PreviousCost { get; set; }
        [DataMember]
        public decimal NewCost { get; set; }
        [DataMember]
        public double NewQuantity { get; set; }
        [DataMember]
        public double ExpectedQuantity { get; set; }
        [DataMember]
        public Int32 DestinationStoreId { get; set; }
        [DataMember]
        public Int32 StockTransferLineId { get; set; }
        [DataMember]
        public Int32 TransferLineId { get; set; }
        [DataMember]
        public StockUnit ActualQuantity { get; set; }
        [DataMember]
        public StockUnit Unit { get; set; }
        [DataMember]
        public Stock Stock { get; set; }
        [DataMember]
        public EntityLink DocLink { get; set; }
        [DataMember]
        public String Remark { get; set; }
        [DataMember]
        public ProductProcessType Type { get; set; }
    }
}
