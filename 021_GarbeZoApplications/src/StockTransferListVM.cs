using Velvolor.Applications;
using Velvolor.Declarative;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;
using Velvolor.Utilities;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class StockTransferListVM : ListVM<StockTransfer>
    {
        /// <summary>
        /// The base receives StockTransferV as the item view and StockTransferActionV as the action
        /// view.
        /// </summary>
        public StockTransferListVM() : base(typeof(StockTransferV), null, typeof(StockTransferActionV))
        {
            // Clicking the document id runs ViewCommand on that row.
            this.SetColumn(x => x.Document.DocumentId, isFilterable: true, width: 0, contents: DataGridColumnHelper.GenerateLink("Stock Transfer", "Document.DocumentId", "ViewCommand", 150))
                .SetColumn(x => x.Document.Date, isFilterable: true, width: 150)
                .SetColumn(x => x.SourceStore.Name, header: "Source", isFilterable: true, width: -1)
                .SetColumn(x => x.DestinationStore.Name, header: "Destination", isFilterable: true, width: -1)
                .SetColumn(x => x.Status, isFilterable: true, width: 150)
                .SetColumn(x => x.Audit.UpdatedDate, isFilterable: true, contents: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 150));
        }

        protected override Velvolor.Foundation.DTO.QueryModel processQuery(Velvolor.Foundation.DTO.QueryModel model)
        {
            model = base.processQuery(model);

            // This replaces the base Includes. Both stores must be loaded to fill the Source and
            // Destination name columns.
            model.Includes = new string[]
            {
                "SourceStore",
                "DestinationStore"
            };

            return model;
        }
    }
}
