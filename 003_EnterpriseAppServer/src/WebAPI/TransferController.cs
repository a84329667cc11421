/*
 * Accepts one serialized product from an external system and records it as a new product with a
 * one-unit purchase receipt. The handler gets four services from the service locator. It rejects
 * the request if the item code, the internal serial or the secondary serial is already in use. It
 * then creates the product, submits a purchase process that carries a single stock unit, reloads
 * that unit's stock through its serial, and sets the stock status from the reported condition.
 * Filter strings are built by formatting values into quoted literals, with quotes doubled by
 * EscapeLiteral.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Services;
using Grassland.Foundation;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;


namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/transfer")]
    public class TransferController : ApiController
    {

        /// <summary>
        /// Post product &amp; serial transfer from other system.
        /// </summary>
        [Route("Transfer")]
        public object PostTransfer(TransferProduct model)
        {
            IServiceBase<Product> productService = ServiceLocator.Current.GetInstance<IServiceBase<Product>>();
            IServiceBase<StockSerial> serialService = ServiceLocator.Current.GetInstance<IServiceBase<StockSerial>>();
            IServiceBase<Stock> stockService = ServiceLocator.Current.GetInstance<IServiceBase<Stock>>();
            IServiceBase<ProductProcessDTO> productProcessService = ServiceLocator.Current.GetInstance<IServiceBase<ProductProcessDTO>>();
            // Every duplicate check runs before any Submit, so a rejected request returns 400
            // without writing anything.
            Product pd = productService.GetCollection(string.Format("it.ItemCode = '{0}'", EscapeLiteral(model.ProductModel))).FirstOrDefault();
            if (pd != null)
            {
                return BadRequest("Product Item Code used");
            }

            StockSerial serial = serialService.GetCollection(string.Format("it.Serial = '{0}'", EscapeLiteral(model.InternalSerialNumber)), "Stock").FirstOrDefault();
            if (serial != null)
            {
                return BadRequest("Serial Number duplicate");
            }

            // The secondary serial is matched as a substring of the stored expansion text, looking
            // for a "SecondarySerial" key with exactly this value.
            StockSerial secondarySerial = serialService.GetCollection(string.Format("it.Dynamic.Expansion LIKE '%\"SecondarySerial\":\"{0}\"%'", EscapeLiteral(model.Serial)), "Stock").FirstOrDefault();
            if (secondarySerial != null)
            {
                return BadRequest("Serial Number duplicate");
            }

            pd = new Product
            {
                ItemCode = model.ProductModel,
                Name = model.ProductModel,
                Brand = model.Brand,
                ProductCategoryId = model.CategoryId,
                Type = ProductType.Physical
            };
            // Submit returns the saved product, whose Id is needed by the stock unit below.
            pd = productService.Submit(pd);
            StockUnit sUnit = new StockUnit()
            {
                Quantity = 1,
                Serials = new List<string> { model.InternalSerialNumber },
                SecondardSerials = new List<string> { model.Serial },
                UnitValue = model.CostPrice,
                ProductId = pd.Id
            };
            // When the caller gives no store, StoreId is left at its default on the unit.
            if (model.StoreId.HasValue)
            {
                sUnit.StoreId = model.StoreId;
            }
            productProcessService.Submit(new ProductProcessDTO
            {
                Product = pd,
                Type = ProductProcessType.Purchase,
                StockUnit = sUnit,
                DocLink = new Grassland.Domain.EntityLink { EntityType = "Purchase", ItemIdentifier = model.PurchaseOrderNumber, LinkedId = model.PurchaseOrderId, Name = "Purchase", TypeName = "Purchase" }
            });

            // The stock serial is expected to exist once the purchase process has run; First
            // throws if no serial matches.
            StockSerial receivedSerial = serialService.GetCollection(string.Format("it.Serial = '{0}'", EscapeLiteral(sUnit.Serials.First())), "Stock").First();
            // FullyWorking has no case, so its stock keeps the status the purchase set, but it is
            // still submitted again below.
            switch (model.ProductCondition)
            {
                case ProductCondition.Faulty:
                    receivedSerial.Stock.Status = StockStatus.Faulty;
                    break;
                case ProductCondition.PartiallyWorking:
                    receivedSerial.Stock.Status = StockStatus.PartiallyFaulty;
                    break;
            }
            stockService.Submit(receivedSerial.Stock);
            return Ok();
        }

        /// <summary>
        /// Doubles single quotes so that O'Brien becomes O''Brien inside a quoted filter literal;
        /// null is returned unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }

    /// <summary>
    /// The only values that change stock status in PostTransfer are PartiallyWorking and Faulty.
    /// </summary>
    public enum ProductCondition
    {
        FullyWorking,
        PartiallyWorking,
        Faulty
    }
}
