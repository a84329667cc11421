/*
 * Carries an Id and a Subject plus an open-ended set of extra values. The constructor creates a
 * GrasslandDynamic, and Extension reads straight through to that object's dynamic content.
 */
using Grassland.Foundation;
using System.Dynamic;
using Grassland.Declarative;
using System.Runtime.Serialization;

namespace Grassland.Domain
{
	[DataContract]
	public class GeneralSeed : GrasslandEntity, IId, IExtensible
    {
		public GeneralSeed() : base()
		{
			Dynamic = new GrasslandDynamic();
		}

		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public string Subject { get; set; }

		[DataMember]
		public GrasslandDynamic Dynamic { get; set; }

        /// <summary>
        /// Throws NullReferenceException if Dynamic was set to null after construction.
        /// </summary>
        public dynamic Extension
        {
			get
            {
				return Dynamic.Extension;
            }
        }

		IDynamic IExtensible.Dynamic { get => Dynamic; }
    }
}
