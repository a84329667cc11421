/*
 * Empty base class for QueryModel and ResultSet that carries only serialization attributes.
 */
using System;
using System.Data.Entity;

using System.Runtime.Serialization;
using Newtonsoft.Json;
namespace Grassland.Foundation
{
    /// <summary>
    /// DataContract keeps object references, while Json.NET output does not.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    [JsonObject(IsReference = false)] 
    public class GrasslandEntity
    {
        #region Constructors
        public GrasslandEntity(){}
		#endregion
	}
}
