/*
 * Sets up the grid list of stock receipts, with an empty list view beside it. The view-model gives
 * the base list StockReceiveV and, as the action view, StockReceiveActionV. Its four columns are a
 * document id link bound to ViewCommand, store name, status and remark. Every query is extended to
 * include Branch and Store.
 */
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;

namespace GarbeZo.Applications
{
    public class StockReceiveListV: ListV
    {        
		public StockReceiveListV()
            :base()
        {        
        }
    }

    [AutoCommands]
    public class StockReceiveListVM : ListVM<StockReceive>
    {
        public StockReceiveListVM()
            : base(typeof(StockReceiveV), actionView: typeof(StockReceiveActionV))
        {
            SetColumn(x => x.Document.DocumentId, null, true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Document", "DocumentId", "ViewCommand", 100))
                .SetColumn(x => x.Store.Name, "Store", width: -1)
                .SetColumn(x => x.Status, width: 80)
                .SetColumn(x => x.Document.Remark, width: -1);
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            var query = base.processQuery(model);

            // A new array replaces whatever Includes the base processQuery left on the query.
            query.Includes = new string[] { "Branch", "Store" };

            return query;
        }
    }
}
