/*
 * Carries the values printed on one barcode label: text content, date, price, name, description,
 * code and the picture as raw bytes. Each of the seven properties is a DataMember of a data
 * contract.
 */
using Grassland.Declarative;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [DataContract]
    public class BarcodeLabelData
    {
        [DataMember]
        public string Content { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public decimal Price { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public byte[] Picture { get; set; }
        [DataMember]
        public string Code { get; set; }
    }
}
