/*
 * Stock reporting and stock-take endpoints. Reports read stock detail rows with their product and
 * store. A stock take is confirmed by submitting a StockTake process that holds the expected
 * quantity and a unit carrying the counted quantity and an optional serial.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/Stock")]
    public class StockController : ApiController
    {
        [Dependency]
        public ICollectionService<StockDetailViewItem> StockService { get; set; }
        [Dependency]
        public IServiceBase<StockUnit> StockUnits { get; set; }
        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }

        
        public object GetReport()
        {
            return StockService.GetCollection(includes: new string[] { "Product", "Store" });
        }

        [Route("Report")]
        public object GetReport(int? storeId, int productId)
        {
            string condition = "";
            // A null storeId never compares greater than 0, so null or non-positive ids drop the
            // store filter. storeId 3 with productId 7 gives it.StoreId = 3 AND it.ProductId = 7;
            // otherwise the result is it.ProductId = 7, and the format ignores the unused store
            // argument.
            if (storeId > 0 && storeId.HasValue)
            {
                condition = "it.StoreId = {0} AND it.ProductId = {1}";
            }
            else
            {
                condition = "it.ProductId = {1}";
            }
            return StockService.GetCollection(string.Format(condition, storeId, productId), new string[] { "Product", "Store" });
        }

        [Route("StockTake")]
        public object GetStockTake(int productId, int storeId)
        {
            var condition = string.Format("it.ProductId = {0}", productId);
            // A storeId of 0 means every store.
            if (storeId != 0)
            {
                condition += " AND it.StoreId = " + storeId;
            }
            return StockUnits.GetCollection("?query=" + condition);
        }

        [Route("StockTakeConfirm")]
        public object GetStockTakeConfirm(int productId, double expected, double actual, string remark, string serial)
        {
            // The counted quantity travels as a StockUnit; a serial is attached only when one is
            // given, and the process carries no document link.
            var unit = new StockUnit
            {
                Quantity = actual,
            };
            if (!string.IsNullOrEmpty(serial))
            {
                unit.Serials = new List<string> { serial };
            }
            ProductProcessDTOs.Submit(new ProductProcessDTO
            {
                Type = ProductProcessType.StockTake,
                ProductId = productId,
                ExpectedQuantity = expected,
                ActualQuantity = unit,
                DocLink = null,
                Remark = remark,
            });
            return Ok();
        }


    }
}
