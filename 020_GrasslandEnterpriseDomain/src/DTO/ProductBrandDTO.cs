/*
 * A data contract entity that carries only a brand name, for product brand data passed in
 * serialized form.
 */
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [DataContract]
    public class ProductBrandDTO : GrasslandEntity
    {
        /// <summary>
        /// 品牌名称
        /// </summary>
        [DataMember]
        public string BrandName { get; set; }
    }
}
