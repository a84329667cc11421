/*
 * Handles POST api/mobile/Update from a mobile client. It creates or updates a Product, then, when
 * multi-location inventory is on, updates that product's stock at the configured store. Last, it
 * replaces the product's picture file in the data folder, using the product's id as the file name.
 * MobileGrasslandConfiguration supplies the store id.
 */
using GarbeZo.Services;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Linq;
using System.Web.Http;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using GarbeZo.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain.DTO;

namespace Enterprise.AppServer
{
    public class ProductInputModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ItemCode { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal? Cost { get; set; }
        /// <summary>
        /// A data URI such as "data:image/png;base64,AAAA"; empty means the product ends up with no
        /// picture.
        /// </summary>
        public string Picture { get; set; }
    }

    [RoutePrefix("api/mobile")]
    public class MobileController : ApiController
    {
        [Route("Update")]
        public object Post(ProductInputModel model)
        {
            var productService = ServiceLocator.Current.GetInstance<IServiceBase<Product>>();
            var settingManager = ServiceLocator.Current.GetInstance<ILocalSettingsManager>();
            var configurationManager = ServiceLocator.Current.GetInstance<IConfigurationManager>();
            Product savedProduct = null;

            // Id 0 means a new product; it is rejected if any product already uses its ItemCode.
            // Single quotes are doubled inside the query text, and a null code is treated as
            // empty.
            if (model.Id == 0)
            {
                if (productService.GetCollection(string.Format("it.ItemCode = '{0}'", (model.ItemCode ?? string.Empty).Replace("'", "''"))).Any())
                {
                    return BadRequest("Item Code duplicated");
                }

                var product = new Product()
                {
                    Name = model.Name,
                    ItemCode = model.ItemCode,
                    UnitPrice = model.Price,
                    UnitCost = model.Cost,
                    Quantity = (double)model.Quantity
                };

                savedProduct = productService.Submit(product);
            }
            else
            {
                // Update path: the fields from the model overwrite the stored product. The
                // ItemCode is not checked for duplicates here.
                var product = productService.GetItemById(model.Id);
                product.Name = model.Name;
                product.ItemCode = model.ItemCode;
                product.UnitCost = model.Cost;
                product.UnitPrice = model.Price;
                product.Quantity = (double)model.Quantity;
                savedProduct = productService.Submit(product);
            }

            // Stock is touched only with MultipleLocation on and a StoreId other than 0.
            if (configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.MultipleLocation))
            {
                var storeId = configurationManager.Set<MobileGrasslandConfiguration>().Get(x => x.Store.StoreId);
                if (storeId != 0)
                {
                    var stockService = ServiceLocator.Current.GetInstance<StockService>();
                    // When several stock rows match, the last one is used, and its quantity is set
                    // to the model's value, not added to it.
                    var stock = stockService.GetCollection(string.Format("it.ProductId = {0} AND it.StoreId = {1}", savedProduct.Id, storeId)).LastOrDefault();

                    if (stock != null)
                    {
                        stock.Quantity = (double)model.Quantity;
                        stockService.Submit(stock);
                    }
                    else
                        stockService.StockReceive(savedProduct, new StockUnit() { UnitValue = model.Cost, Quantity = (double)model.Quantity, StoreId = storeId }, new Grassland.Domain.EntityLink());
                }
            }

            if (!Directory.Exists(Path.Combine(settingManager.CurrentDataFolder, "ProductPictures")))
            {
                Directory.CreateDirectory(Path.Combine(settingManager.CurrentDataFolder, "ProductPictures"));
            }

            //Save image
            var picFileName = Directory.GetFiles(Path.Combine(settingManager.CurrentDataFolder, "ProductPictures")).FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == string.Format("{0:D5}", savedProduct.Id));
            // Pictures are named by the id padded to five digits (id 42 gives "00042") with any
            // extension. The old file is deleted first, so a new picture with another extension
            // does not leave a stale one. When Picture is empty, the old picture is simply
            // removed.
            if (picFileName != null)
                File.Delete(picFileName);

            if (!string.IsNullOrEmpty(model.Picture))
            {
                // The lazy type group stops at the first comma, so "data" is everything after it.
                // For "data:image/png;base64,AAAA", type is "png;base64" and data is "AAAA".
                var base64Data = Regex.Match(model.Picture, @"data:image/(?<type>.+?),(?<data>.+)").Groups["data"].Value;
                var buffer = Convert.FromBase64String(base64Data);
                var fileExt = ".jpg";
                // The image is loaded only to detect its format: PNG gives ".png", anything else
                // ".jpg". The decoded bytes are written unchanged.
                using (var image = Image.FromStream(new MemoryStream(buffer)))
                {
                    if (image.RawFormat.Equals(ImageFormat.Png))
                        fileExt = ".png";
                }

                if (!Directory.Exists(Path.Combine(settingManager.CurrentDataFolder, "ProductPictures")))
                {
                    Directory.CreateDirectory(Path.Combine(settingManager.CurrentDataFolder, "ProductPictures"));
                }

                File.WriteAllBytes(Path.Combine(settingManager.CurrentDataFolder, "ProductPictures", savedProduct.Id.ToString("D5") + fileExt), buffer);
            }


            return Ok();
        }
    }

    [GrasslandConfigurations]
    public class MobileGrasslandConfiguration
    {
        public StoreConfiguration Store { get; set; }
    }

    public class StoreConfiguration
    {
        public int StoreId { get; set; }
    }
}
