/*
 * Serves product data and records received stock over HTTP. Read endpoints project products to
 * small shapes, look one up by item code, barcode or serial, and add a per-store quantity and a
 * picture file from the local data folder. PostTransfer rejects duplicate serials, submits a
 * purchase process for one serialized unit, then reloads the created serial to set its stock
 * status. Every text value put into a condition string goes through EscapeLiteral first.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using GarbeZo.Services;
using Grassland.Foundation;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/product")]
    public class ProductController : ApiController
    {
        [Dependency]
        public IServiceBase<Product> ProductService { get; set; }

        public object GetProduct()
        {
            return ProductService.GetCollection().Select(x => new
            {
                Id = x.Id,
                Name = x.Name,
            });
        }



        public object GetProduct(string itemCode)
        {
            var productService = ServiceLocator.Current.GetInstance<IServiceBase<Product>>();
            var localSettings = ServiceLocator.Current.GetInstance<ILocalSettingsManager>();
            var configurations = ServiceLocator.Current.GetInstance<IConfigurationManager>();

            // Takes the first product whose item code matches; a quote inside the code is doubled,
            // so AB'1 becomes AB''1 inside the literal.
            var product = productService.GetCollection(string.Format("it.ItemCode = '{0}'", EscapeLiteral(itemCode))).FirstOrDefault();
            if (product != null)
            {
                // The cast to int drops any fraction of the stored quantity, so 4.7 becomes 4.
                var unit = new ProductInputModel
                {
                    Id = product.Id,
                    Name = product.Name,
                    ItemCode = product.ItemCode,
                    Price = product.UnitPrice,
                    Cost = product.UnitCost,
                    Quantity = (int)product.Quantity
                };


                // With multi-location inventory on, the quantity is replaced by the last stock
                // record for the store configured on this server; when no record exists the
                // product-wide quantity stays.
                if (configurations.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation))
                {

                    var storeId = configurations.Set<MobileGrasslandConfiguration>().Get<int>(x => x.Store.StoreId);
                    var stockService = ServiceLocator.Current.GetInstance<StockService>();
                    var stock = stockService.GetCollection(string.Format("it.ProductId = {0} AND it.StoreId = {1}", product.Id, storeId)).LastOrDefault();

                    if (stock != null)
                    {
                        unit.Quantity = (int)stock.Quantity;
                    }
                }

                // The pictures folder is created on first use, so the GetFiles call below never
                // meets a missing directory.
                if (!Directory.Exists(Path.Combine(localSettings.CurrentDataFolder, "ProductPictures")))
                {
                    Directory.CreateDirectory(Path.Combine(localSettings.CurrentDataFolder, "ProductPictures"));
                }

                var files = Directory.GetFiles(Path.Combine(localSettings.CurrentDataFolder, "ProductPictures"));
                // Pictures are matched by the product id padded to five digits, whatever the
                // extension: id 42 matches 00042.jpg or 00042.png, and the first such file wins.
                var file = files.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == string.Format("{0:D5}", product.Id));
                if (file != null)
                {
                    // The file bytes are embedded as a data URI with a JPEG media type, whatever
                    // the file's extension.
                    const string format = "data:image/jpeg;base64,{0}";
                    var jpeg_data = File.ReadAllBytes(file);
                    var encoded = Convert.ToBase64String(jpeg_data);
                    unit.Picture = string.Format(format, encoded);
                }

                return unit;
            }
            return BadRequest();
        }

        [Route("ByBarcode")]
        public object GetProductByBarcode(string barcode)
        {
            // One escaped value is tested against the item code, the barcode and every serial of
            // every stock of the product; the first matching product is returned, or null when
            // none matches.
            var condition = string.Format("it.ItemCode = '{0}' OR it.Barcode = '{0}' OR EXISTS(SELECT r.Id FROM it.Stocks AS r WHERE EXISTS(SELECT j.Id FROM r.Serials AS j WHERE j.Serial = '{0}'))", EscapeLiteral(barcode));
            return ProductService.GetCollection(condition).FirstOrDefault();
        }

        [Route("List")]
        public object GetList()
        {
            var productService = ServiceLocator.Current.GetInstance<IServiceBase<Product>>();
            var products = productService.GetCollection(includes: new string[] { "Stocks" });
            return products.Select(x => new
            {
                Id = x.Id,
                ItemCode = x.ItemCode,
                Name = x.Name,
                Brand = x.Brand,
                Model = x.Model,
                Description = x.Description,
                UnitPrice = x.UnitPrice,
                Quantity = x.Quantity,
                StockQuantity = x.StockQuantity,
                CategoryId = x.ProductCategoryId,
                TaxCode = x.TaxCode,
            }).ToList();
        }

        [Route("RetrieveCandidateList")]
        public object GetRetrieveCandidateList()
        {
            object result;
            // ToList runs the query while the context is still open, before the using block
            // disposes it. Soft-deleted products are left out, and ItemCode is sent under the name
            // Model.
            using (var context = new EnterpriseContext())
            {
                result = context.Products.Where(x => x.Audit.Deleted == false)
                    .Select(x => new { x.Id, x.Brand, Model = x.ItemCode, CategoryId = x.ProductCategoryId }).ToList();
            }
            return result;
        }

        [Route("Transfer")]
        public object PostTransfer(TransferProduct model)
        {
            var productService = ServiceLocator.Current.GetInstance<IServiceBase<Product>>();
            var serialService = ServiceLocator.Current.GetInstance<IServiceBase<StockSerial>>();
            var stockService = ServiceLocator.Current.GetInstance<IServiceBase<Stock>>();
            var processService = ServiceLocator.Current.GetInstance<IServiceBase<ProductProcessDTO>>();

            // The internal serial must not already exist as a stock serial; a match stops the
            // transfer before anything is written.
            var serial = serialService.GetCollection(string.Format("it.Serial = '{0}'", EscapeLiteral(model.InternalSerialNumber)), new string[] { "Stock" }).FirstOrDefault();
            if (serial != null)
            {
                return BadRequest("Serial Number duplicate");
            }

            // The supplier serial is searched for as a quoted SecondarySerial key and value inside
            // the text of each serial's Dynamic.Expansion column.
            var secondarySerial = serialService.GetCollection(string.Format("it.Dynamic.Expansion LIKE '%\"SecondarySerial\":\"{0}\"%'", EscapeLiteral(model.Serial)), new string[] { "Stock" }).FirstOrDefault();
            if (secondarySerial != null)
            {
                return BadRequest("Serial Number duplicate");
            }

            var product = productService.GetItemById(model.Id);
            // One received unit: the internal number becomes its serial, the supplier serial its
            // secondary serial, and CostPrice its unit value.
            var unit = new StockUnit
            {
                Quantity = 1,
                Serials = new List<string> { model.InternalSerialNumber },
                SecondardSerials = new List<string> { model.Serial },
                UnitValue = model.CostPrice,
                ProductId = product.Id
            };

            // StoreId is set only when supplied.
            if (model.StoreId.HasValue)
                unit.StoreId = model.StoreId;

            // The stock is created through a Purchase process linked to the purchase order by id
            // and number.
            processService.Submit(new ProductProcessDTO
            {
                Product = product,
                Type = ProductProcessType.Purchase,
                StockUnit = unit,
                DocLink = new EntityLink
                {
                    EntityType = "Purchase",
                    ItemIdentifier = model.PurchaseOrderNumber,
                    LinkedId = model.PurchaseOrderId,
                    Name = "Purchase",
                    TypeName = "Purchase"
                }
            });


            // The serial just submitted is read back with its Stock so its status can be changed;
            // First throws if the submission did not create it.
            var receivedSerial = serialService.GetCollection(string.Format("it.Serial = '{0}'", EscapeLiteral(unit.Serials.First())), new string[] { "Stock" }).First();
            // Only Faulty and PartiallyWorking change the status; any other condition leaves the
            // status as loaded.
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
        /// Doubles single quotes so a value cannot close the quoted literal early; null stays null,
        /// which string.Format renders as an empty string.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }

    /// <summary>
    /// Body of the Transfer post: Id names the existing product, PurchaseOrderId and
    /// PurchaseOrderNumber fill the document link, and ProductCondition picks the stock status.
    /// </summary>
    public class TransferProduct
    {
        public  int Id { get; set; }
        public string Brand { get; set; }
        public string ProductModel { get; set; }
        public int? CategoryId { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public int PurchaseOrderId { get; set; }
        public string InternalSerialNumber { get; set; }
        public string Serial { get; set; }
        public decimal CostPrice { get; set; }
        public ProductCondition ProductCondition { get; set; }
        public int? StoreId { get; set; }
    }
}
