using Grassland.Foundation;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Grassland.Domain.DTO
{
	/// <summary>
	/// Grassland DTO Entity is the basis of all DTOs.
	/// </summary>
	[JsonObject(IsReference = false)]
	[DataContract(IsReference = true)]
	[Serializable]
	public class GrasslandDTOEntity : GrasslandEntity
	{
		/// <summary>
		/// Left empty so serializers and derived DTOs can construct it.
		/// </summary>
		public GrasslandDTOEntity()
		{

		}
	}
}
