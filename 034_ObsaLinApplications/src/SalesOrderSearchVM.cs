/*
 * Searches sales orders by document id for a search box, returning at most five matches and only
 * orders whose status is Open, through the base entity search view model; the list view is
 * SalesOrderListV and no other view types are given.
 */
using Grassland.Applications;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Infrastructure;
using Grassland.Foundation.DTO;
using ObsaLin.Common;


namespace ObsaLin.Applications
{
    public class SalesOrderSearchVM : GrasslandEntitySearchVM<SalesOrder>
    {
        public SalesOrderSearchVM()
            : base(typeof(SalesOrderListV), null, null)
        {
        }

        protected override void query(string item)
        {
            // Null or empty text runs no query and keeps the previous results.
            if (!string.IsNullOrEmpty(item))
            {
                var res = Service.Query(
                         new QueryModel
                         {
                             PageSize = 5,
                             Type = "Document.DocumentId",
                             SearchText = item,
                             AdditionalPredicate = DocumentStatusQuery.Generate(SalesOrderStatus.Open)
                         });
                QueryCollection = res.List;
            }
           
        }
    }
}
