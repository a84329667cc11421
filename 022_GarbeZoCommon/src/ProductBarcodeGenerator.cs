/*
 * Turns a product into a barcode list item. It copies the product's identifiers, attaches a photo
 * path if a matching image file exists, and renders the item code as a Code 128 PNG.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using System.Linq;

namespace GarbeZo.Common
{
    public class ProductBarcodeGenerator
    {
        public static ProductBarcodeListItem GenerateBarcode(Product product,string path)
        {
            var item = new ProductBarcodeListItem {Id = product.Id, ItemCode = product.ItemCode, Name = product.Name, Description = product.Description };

            // Photo files are named by Id padded to at least five digits, so Id 42 looks for
            // 00042.jpg and then 00042.png. The jpg wins if both exist, and if neither exists
            // Photo stays unset.
            if (System.IO.File.Exists(System.IO.Path.Combine(path, item.Id.ToString("D5") + ".jpg")))
            {
                item.Photo = System.IO.Path.Combine(path, item.Id.ToString("D5") + ".jpg");
                item.PhotoType = "image/jpeg";
            }
            else if (System.IO.File.Exists(System.IO.Path.Combine(path, item.Id.ToString("D5") + ".png")))
            {
                item.Photo = System.IO.Path.Combine(path, item.Id.ToString("D5") + ".png");
                item.PhotoType = "image/png";
            }

            // Exceptions from encoding or saving are swallowed by the empty catch below, and the
            // item is then returned with Barcode unset.
            try
            {
                // PureBarcode renders the bars only, with no human-readable text, at 800 by 200
                // pixels.
                var barcodeWriter = new ZXing.BarcodeWriter
                {
                    Format = ZXing.BarcodeFormat.CODE_128,
                    Options = new ZXing.Common.EncodingOptions()
                    {
                        Height = 200,
                        Width = 800,
                        PureBarcode = true
                    }
                };

                var img = barcodeWriter.Write(item.ItemCode);

                var stream = new System.IO.MemoryStream();
                img.Save(stream, System.Drawing.Imaging.ImageFormat.Png);

                stream.Position = 0;

                item.Barcode = stream.ToArray();
            }
            catch { }

            return item;
        }
    }
}
