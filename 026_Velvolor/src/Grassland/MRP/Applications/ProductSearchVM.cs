/*
 * Product lookup used by the bill editor. It queries the product service by item code, returns at
 * most five matches, and is wired to the product list and edit views.
 */
using System;
using System.Collections.Generic;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Applications;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Infrastructure;

namespace Grassland.MRP.Applications
{
    public class ProductSearchVM : GrasslandEntitySearchVM<Product>
    {
        public ProductSearchVM()
            : base(typeof(ProductListV),editType: typeof(ProductEditV))
        {
        }

        protected override void query(string item)
        {
            // Null or empty text skips the query and leaves the previous results in place.
            if (!string.IsNullOrEmpty(item))
            {
                var resultSet = Service.Query(new QueryModel() { PageSize = 5, Type = "ItemCode", SearchText = item });

                QueryCollection = resultSet.List;
            }
        }
    }
}
