/*
 * Stores free-form extra values as serialized text in Expansion, a MaxLength ntext column, and
 * exposes them as a lazily built dynamic object.
 */
using Grassland.Foundation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Dynamic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Grassland.Domain
{
	public class GrasslandDynamic : IDynamic
	{
		[MaxLength]
		[Column(TypeName = "ntext")]
		[DataMember]
		public string Expansion { get; set; }

		[IgnoreDataMember]
		public dynamic Extension
		{
			get
			{
				// Built once, on first read: from Expansion when it holds text, otherwise as an
				// empty ExpandoObject. Later changes to Expansion are not picked up.
				if (extension == null)
                {
					if (Expansion != null)
					{
						extension = 
							GrasslandDynamicHelper.Deserialize(Expansion);
					}
					else
					{
						extension = new ExpandoObject();
					}
				}
				return extension;
			}
			set
            {
				extension = (dynamic)value;
            }
		}

		ExpandoObject extension;

		/// <summary>
		/// Edits to Extension reach Expansion only when this is called. Reading Extension here may
		/// first build it from Expansion.
		/// </summary>
		public void Serialize()
		{
			Expansion =
				GrasslandDynamicHelper.Serialize(Extension as IDictionary<string, object>);
		}
	}
}
