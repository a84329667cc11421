using System;
using System.Collections.Generic;
using Velvolor.Applications;
using Velvolor.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Velvolor.Enterprise.Applications;
using Velvolor.Infrastructure;
using Velvolor.Foundation.DTO;

namespace GarbeZo.Applications{
    public class PurchaseOrderSearchVM : VelvolorEntitySearchVM<PurchaseOrder> {
        public PurchaseOrderSearchVM()
            : base(typeof(PurchaseOrderListV), null, typeof(PurchaseOrderEditV)) { }

        /// <summary>
        /// Null or empty text leaves the previous results in place. Otherwise at most 5 orders
        /// matching on document number are returned.
        /// </summary>
        protected override void query(string item) {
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
