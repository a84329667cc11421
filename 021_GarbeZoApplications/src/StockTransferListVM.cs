/*
 * Declares the stock transfer list. The base constructor receives the transfer view, no second
 * view and the action view type. Columns show the document, both stores, status and last update,
 * and queries also load both stores.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Utilities;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class StockTransferListVM : ListVM<StockTransfer>
    {
        public StockTransferListVM() : base(typeof(StockTransferV), null, typeof(StockTransferActionV))
        {
            // The DocumentId link runs ViewCommand, and the last column shows Audit.UpdatedDate as
            // a relative time.
            this.SetColumn(x => x.Document.DocumentId, searchable: true, width: 0, columnTemplate: DataGridColumnHelper.GenerateLink("Stock Transfer", "Document.DocumentId", "ViewCommand", 150))
                .SetColumn(x => x.Document.Date, searchable: true, width: 150)
                .SetColumn(x => x.SourceStore.Name, columnName: "Source", searchable: true, width: -1)
                .SetColumn(x => x.DestinationStore.Name, columnName: "Destination", searchable: true, width: -1)
                .SetColumn(x => x.Status, searchable: true, width: 150)
                .SetColumn(x => x.Audit.UpdatedDate, searchable: true, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 150));
        }

        protected override Grassland.Foundation.DTO.QueryModel processQuery(Grassland.Foundation.DTO.QueryModel model)
        {
            model = base.processQuery(model);

            // Both store navigations are loaded because the Source and Destination columns read
            // their Name; the new array replaces any Includes set by the base.
            model.Includes = new string[]
            {
                "SourceStore",
                "DestinationStore"
            };

            return model;
        }
    }
}
