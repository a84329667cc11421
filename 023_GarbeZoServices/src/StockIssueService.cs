/*
 * Marks a stock issue document as processed and books its physical lines out of the document's
 * store. It loads the document with its lines and their products and keeps only the lines that
 * qualify. It then checks stock for the whole set and calls the product stock service once per
 * line. Only after that does it submit the document.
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
    public class StockIssueService : ServiceBase<StockIssue>, IStockIssueService, IExtraStockIssueService
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IProductStockService ProductStockService { get; set; }

        public StockIssue StockIssueProcessed(int stockReceiveId)
        {
            var model = this.GetItemById(stockReceiveId, "StockIssueLines.Product");
            model.Status = StockIssueStatus.Processed;
            // A line is kept only if it has a product, has a quantity, and its product type has
            // the Physical flag, so a document of only non-physical items submits with no stock
            // calls. Serials come from the line's dynamic properties.
            var lines = model.StockIssueLines.Where(x => x.ProductId != null && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity != null).Select(x => new
            {
                ProductId = x.ProductId.Value,
                Quantity = x.Quantity.Value,
                UnitCost = x.UnitValue,
                Unit = x.Unit,
                Serials = x.Dynamic.GetProperty<List<string>>("Serials")
            }).ToList();
            // Every line is booked before Submit, so a failing stock call leaves the status change
            // unsaved; a refused document books none.
            ProductStockService.CheckStock(lines.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = model.StoreId, Serials = x.Serials }).ToList());
            // Every line gets the same link, generated from the whole document rather than from
            // the line.
            lines.ForEach(x => ProductStockService.StockIssue(x.ProductId, new StockUnit { Quantity = x.Quantity, UnitValue = x.UnitCost, Unit = x.Unit, StoreId = model.StoreId, Serials = x.Serials }, EntityLinkCreator.GenerateLink(model)));
            model = this.Submit(model);
            return model;
        }
    }
}
