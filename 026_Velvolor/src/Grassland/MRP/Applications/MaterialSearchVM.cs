/*
 * Searches materials by item code through the base class's Service, passing MaterialListV and
 * MaterialEditV to the base constructor.
 */
namespace Grassland.MRP.Applications
{
    using Domain;

    using Grassland.Enterprise.Domain;
    using Grassland.Foundation.DTO;
    using Grassland.MRP.Common;
    using Grassland.Applications;

    public class MaterialSearchVM : GrasslandEntitySearchVM<Material>
    {
        public MaterialSearchVM()
            : base(typeof(MaterialListV), null, typeof(MaterialEditV))
        {
        }

        protected override void query(string item)
        {
            // Null or empty text skips the query and leaves QueryCollection as it was; otherwise
            // it is replaced by the results of a five-item page query.
            if (!string.IsNullOrEmpty(item))
            {
                var results = Service.Query(new QueryModel() { PageSize = 5, Type = "ItemCode", SearchText = item });
                QueryCollection = results.List;
            }
        }
    }
}
