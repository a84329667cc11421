/*
 * Product search that looks products up by item code and shows at most five results.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;

namespace Grassland.Enterprise.Applications
{
    public class ProductSearchVM : GrasslandEntitySearchVM<Product>
    {
        public ProductSearchVM()
            : base(typeof(ProductListV), null, typeof(ProductEditV))
        {
        }

        protected override void query(string item)
        {
            // Empty or null text runs no query and leaves QueryCollection as it was.
            if (!string.IsNullOrEmpty(item))
            {
                var res = this.Service.Query(new QueryModel() { PageSize = 5, Type = "ItemCode", SearchText = item });
                this.QueryCollection = res.List;
            }
        }
    }
}
