/*
 * Looks up products for a search box: the typed text is sent to the entity service as a query on
 * item code, and the returned page of at most five matches becomes the result list shown by the
 * base search view model.
 */
using Grassland.Applications;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Applications;
using Grassland.Domain;

namespace ObsaLin.Applications
{
    public class ProductSearchVM : GrasslandEntitySearchVM<Product>
    {
        public ProductSearchVM()
            : base(typeof(ProductListV), null, typeof(ProductEditV))
        {
        }

        protected override void query(string item)
        {
            // Null or empty text runs no query, so QueryCollection keeps its previous results.
            if (!string.IsNullOrEmpty(item))
            {
                var res = Service.Query(
                         new QueryModel
                         {
                             PageSize = 5,
                             Type = "ItemCode",
                             SearchText = item
                         });
                QueryCollection = res.List;
            }
           
        }
    }
}
