/*
 * Builds a printable listing entry for a product. It copies the identifying fields, attaches a
 * photo found in the given folder by zero-padded id, and renders the item code as a CODE_128
 * barcode stored as PNG bytes.
 */
using ZXing;
using ZXing.Common;
using System.Drawing;
using Grassland.Enterprise.Domain;
using System.IO;
using System.Drawing.Imaging;
using Grassland.Enterprise.Domain.DTO;

namespace GarbeZo.Applications
{
    public class ProductBarcodeGenerator
    {
        public static ProductBarcodeListItem GenerateBarcode(Product product, string path)
        {
            ProductBarcodeListItem item = new ProductBarcodeListItem
            {
                Id = product.Id,
                ItemCode = product.ItemCode,
                Name = product.Name,
                Description = product.Description
            };

            // Photo files are named by the id padded to five digits, so id 42 looks for 00042.jpg.
            // JPEG is checked before PNG, and if neither file exists, Photo and PhotoType stay
            // unset.
            if (File.Exists(Path.Combine(path, item.Id.ToString("D5") + ".jpg")))
            {
                item.Photo = Path.Combine(path, item.Id.ToString("D5") + ".jpg");
                item.PhotoType = "image/jpeg";
            }
            else if (File.Exists(Path.Combine(path, item.Id.ToString("D5") + ".png")))
            {
                item.Photo = Path.Combine(path, item.Id.ToString("D5") + ".png");
                item.PhotoType = "image/png";
            }

            // Any exception while encoding or saving the barcode is swallowed, which leaves
            // Barcode unset while the item is still returned.
            try
            {
                // PureBarcode asks ZXing for bars only, without human-readable text, at 800 by 200
                // pixels.
                var barcode = new BarcodeWriter
                {
                    Format = BarcodeFormat.CODE_128,
                    Options = new EncodingOptions
                    {
                        Height = 200,
                        Width = 800,
                        PureBarcode = true
                    }
                };

                Bitmap barcodeBitmap = barcode.Write(item.ItemCode);
                MemoryStream ms = new MemoryStream();
                barcodeBitmap.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                item.Barcode = ms.ToArray();
            }
            catch { }

            return item;
        }
    }
}
