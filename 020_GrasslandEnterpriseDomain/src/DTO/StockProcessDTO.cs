/*
 * Serializable record pairing a stock document id with a StockProcessType, both exposed as data
 * members.
 */
using System;
using System.Runtime.Serialization;
using Grassland.Foundation;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [DataContract]
    public class StockProcessDTO : GrasslandEntity
    {
        [DataMember]
        public int StockDocumentId { get; set; }


        [DataMember] public StockProcessType Type { get; set; }
    }
}
