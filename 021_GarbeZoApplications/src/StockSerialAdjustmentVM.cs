/*
 * Edits one stock serial. When opened with a stockId query value it attaches that stock to the new
 * model, and on save it writes the entered NewSerial into the model.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;

using Microsoft.Practices.Prism;

namespace GarbeZo.Applications
{
    public class StockSerialAdjustmentVM : GrasslandEditVM<StockSerial>
    {
        [Dependency]
        public IServiceBase<Stock> Stocks { get; set; }

        public string NewSerial { get; set; }

        public StockSerialAdjustmentVM()
        {
            includes = new[] { "Stock.Product" };
        }

        protected override void modelCreated(UriQuery query)
        {
            // Without a stockId, or when the lookup returns null, the model is left with no stock.
            if (query["stockId"] != null)
            {
                var stock = Stocks.GetItem(query["stockId"]);
                if (stock != null)
                {
                    Model.Stock = stock;
                    Model.StockId = stock.Id;
                }
            }
        }

        protected override bool preSave(out bool isNew)
        {
            Model.Stock = null; // avoid update the stock
            // Serial is replaced on every save, so if NewSerial was never set the serial saved is
            // null.
            Model.Serial = NewSerial;
            return base.preSave(out isNew);
        }
    }
}
