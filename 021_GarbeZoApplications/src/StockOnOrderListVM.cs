/*
 * Shows stock on order as a list, one row per StockOnOrder, with a link to its purchase order
 * document. The constructor builds the columns once. The Document link invokes
 * ViewDocumentCommand, which opens the purchase order view with the order's id as the "id" query
 * value.
 */
using System;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Prism;
using Grassland.Declarative;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class StockOnOrderListVM : ListVM<StockOnOrder>
    {
        public StockOnOrderListVM() : base() 
        {
            // Only Name gets width -1. Quantity uses format f0, so 12.6 shows as 13.
            SetColumn<DateTime?>(x => x.ExpectedArrival, columnName: "Expected Arrival")
            .SetColumn<string>(x => x.ItemCode, columnName: "ItemCode", width: 100)
            .SetColumn<string>(x => x.Name, width: -1)
            .SetColumn<double?>(x => x.StockUnit.Quantity, columnName: "Quantity", format: "f0")
            .SetColumn<string>(x => x.StockUnit.Unit, width: 100)
            .SetColumn<string>(x => x.PurchaseOrder.Document.DocumentId, columnName: "Document", width: 100, columnTemplate: DataGridColumnHelper.GenerateLink(columnName: "Document", path: "PurchaseOrder.Document.DocumentId", command: "ViewDocumentCommand"));
        }

        [Dependency]
        public GrasslandEntityNavigationService EntityNavigationService { get; set; }

        [AutoCommand]
        void ViewDocument(StockOnOrder item)
        {
            if (item == null)
                return;


            UriQuery query = new UriQuery();
            query.Add("id", item.PurchaseOrderId.ToString());
            NavigationService.RequestNavigateAction(typeof(PurchaseOrderV), query);
        }

        bool CanViewDocument(StockOnOrder item)
        {
            // The link is enabled only for a non-empty document id, though navigation then uses
            // PurchaseOrderId rather than that id.
            return item != null && !string.IsNullOrEmpty(item.PurchaseOrder.Document.DocumentId);
        }
    }
}
