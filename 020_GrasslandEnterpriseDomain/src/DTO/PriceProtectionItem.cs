/*
 * Record of a product's unit value at a date, with a document link and a quantity, serialized by
 * data contract; Quantity is a double while UnitValue is a decimal.
 */
namespace Grassland.Enterprise.Domain.DTO 
{
    using System;
    using System.Runtime.Serialization;
	using Grassland.Declarative;
	using Grassland.Foundation;
	using Grassland.Domain;

	[AutoDataContract]
	[DataContract]
	public class PriceProtectionItem : GrasslandEntity
	{
        [DataMember]
		public int ProductId { get; set; } 

		[DataMember]
		public EntityLink DocumentLink { get; set; } 

        [DataMember]
		public decimal UnitValue { get; set; } 

        [DataMember]
		public DateTime Date { get; set; } 

        [DataMember]
		public DateTime CreatedOn { get; set; } 

        [DataMember] 
		public double Quantity { get; set; } 
    }
}
