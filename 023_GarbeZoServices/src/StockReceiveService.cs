/*
 * Marks a stock receive document as processed, books each physical line into the document's store
 * through the product stock service, then submits the document. Unlike the issue path, no stock
 * check runs before booking.
 */
using System.Collections.Generic;
using System.Linq;
using ObsaLin.Common;
using Grassland.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Data.Entity;

namespace GarbeZo.Services
{
    public class StockReceiveService : ServiceBase<StockReceive>, IStockReceiveService, IExtraStockReceiveService
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IProductStockService ProductStockService { get; set; }

        public StockReceive StockReceiveProcessed(int stockReceiveId)
        {
            var model = this.GetItemById(stockReceiveId, "StockReceiveLines.Product");
            // A document that is already processed comes back unchanged, so calling this again
            // books no stock a second time.
            if (model.Status == StockReceiveStatus.Processed)
                return model;
            model.Status = StockReceiveStatus.Processed;
            // The filter matches the issue path: only lines with a product, a quantity and a
            // Physical-flagged product type reach the stock service.
            var lines = model.StockReceiveLines.Where(x => x.ProductId != null && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity != null).Select(x => new
            {
                ProductId = x.ProductId.Value,
                Quantity = x.Quantity.Value,
                UnitCost = x.UnitValue,
                Unit = x.Unit,
                Serials = x.Dynamic.GetProperty<List<string>>("Serials")
            }).ToList();
            lines.ForEach(x => ProductStockService.StockReceive(x.ProductId, new StockUnit { Quantity = x.Quantity, UnitValue = x.UnitCost, Unit = x.Unit, StoreId = model.StoreId, Serials = x.Serials }, EntityLinkCreator.GenerateLink(model)));
            // Submit is reached only after every line has been booked, so an exception from a
            // stock call leaves it uncalled.
            model = this.Submit(model);
            return model;
        }
    }
}
