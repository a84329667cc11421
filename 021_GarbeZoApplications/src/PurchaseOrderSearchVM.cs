/*
 * Quick search for purchase orders. Non-empty text asks the service for at most five matches on
 * Document.DocumentId and exposes them as QueryCollection. The base receives the list and edit
 * view types.
 */
using System;
using System.Collections.Generic;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Grassland.Enterprise.Applications;
using Grassland.Infrastructure;
using Grassland.Foundation.DTO;

namespace GarbeZo.Applications{
    public class PurchaseOrderSearchVM : GrasslandEntitySearchVM<PurchaseOrder> {
        public PurchaseOrderSearchVM()
            : base(typeof(PurchaseOrderListV), null, typeof(PurchaseOrderEditV)) { }

        protected override void query(string item) {
            // Empty or null text leaves the previous QueryCollection untouched.
            if (!string.IsNullOrEmpty(item)) {
                var result = Service.Query(new QueryModel { 
                    PageSize = 5,
                    Type = "Document.DocumentId",
                    SearchText = item,
                });

                QueryCollection = result.List;
            }
        }
    }
}
