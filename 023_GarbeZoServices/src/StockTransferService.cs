/*
 * Moves stock between two stores in two steps, each loading the transfer with its lines and
 * products and keeping only physical lines that have a quantity. StockTransferOut sets the
 * TransferedOut status, checks the lines against the source store, books each one out toward the
 * destination store with its line id, and submits. StockTransferIn sets TransferedIn and completes
 * each line, passing the stock service only the line id and a link to the document. Both steps end
 * by submitting the transfer.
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
    public class StockTransferService : ServiceBase<StockTransfer>, IStockTransferService, IExtraStockTransferService
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IProductStockService ProductStockService { get; set; }

        public StockTransfer StockTransferOut(int stockTransferId)
        {
            var model = this.GetItemById(stockTransferId, "StockTransferLines.Product");
            model.Status = StockTransferStatus.TransferedOut;
            var lines = model.StockTransferLines.Where(x => x.ProductId != null && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity != null).Select(x => new
            {
                x.Id,
                ProductId = x.ProductId.Value,
                Quantity = x.Quantity.Value,
                UnitCost = x.UnitValue,
                Unit = x.Unit,
                Serials = x.Dynamic.GetProperty<List<string>>("Serials")
            }).ToList();
            // Stock is checked at the source store for all lines before any line is moved.
            ProductStockService.CheckStock(lines.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = model.SourceStoreId, Serials = x.Serials }).ToList());
            // DestinationStoreId.Value is read once per line, so it is never read when no line
            // qualifies. With qualifying lines and no destination, it throws after the check and
            // before Submit.
            lines.ForEach(x => ProductStockService.ProductStockTransferOut(x.ProductId, new StockUnit { Quantity = x.Quantity, UnitValue = x.UnitCost, Unit = x.Unit, StoreId = model.SourceStoreId, Serials = x.Serials }, model.DestinationStoreId.Value, x.Id, EntityLinkCreator.GenerateLink(model)));
            model = this.Submit(model);
            return model;
        }

        public StockTransfer StockTransferIn(int stockTransferId)
        {
            var model = this.GetItemById(stockTransferId, "StockTransferLines.Product");
            model.Status = StockTransferStatus.TransferedIn;
            // Quantity, cost, unit and serials are projected here, but only each line's Id is
            // passed on below.
            var lines = model.StockTransferLines.Where(x => x.ProductId != null && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity != null).Select(x => new
            {
                x.Id,
                ProductId = x.ProductId.Value,
                Quantity = x.Quantity.Value,
                UnitCost = x.UnitValue,
                Unit = x.Unit,
                Serials = x.Dynamic.GetProperty<List<string>>("Serials")
            }).ToList();
            lines.ForEach(x => ProductStockService.ProductStockTransferIn(x.Id, EntityLinkCreator.GenerateLink(model)));
            model = this.Submit(model);
            return model;
        }
    }
}
