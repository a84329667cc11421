using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.POSDevice.Common;
using ObsaLin.Common;

namespace ObsaLin.Applications
{
    /// <summary>
    /// A category (kitchen) printer: it prints, for a sale, the cart lines whose product is in one
    /// of its categories (all lines where it names none), with the quantity and the sale's number.
    /// </summary>
    public class SlipPrinter
    {
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        public string PrinterName { get; set; }

        public int Width { get; set; }

        public List<string> CategoryNames { get; set; }

        public SlipPrinter Configure(CategoryPrinterConfiguration configuration)
        {
            this.PrinterName = configuration.PrinterName;
            this.Width = configuration.Width;
            this.CategoryNames = (configuration.CategoryNames ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            return this;
        }

        public List<string> Slip(IEnumerable<CartListItem> items, string documentId)
        {
            var helper = new ThermalPrinterHelper(this.Width);
            var lines = items.Where(this.printsHere).Select(x => helper.PrintLeftRight(x.Item + (string.IsNullOrEmpty(x.ItemExtra) ? string.Empty : " " + x.ItemExtra), x.Quantity.ToString())).ToList();
            if (!lines.Any())
                return lines;
            lines.Insert(0, helper.PrintLeftRight("Order", documentId ?? string.Empty));
            lines.Insert(1, helper.PrintLine());
            return lines;
        }

        public void Print(IEnumerable<CartListItem> items, string documentId)
        {
            var lines = this.Slip(items, documentId);
            if (lines.Any())
                RawPrinterHelper.WriteToPrinter(this.PrinterName, string.Join(ESCPOSCommands.LineFeed, lines) + ESCPOSCommands.LineFeed + ESCPOSCommands.PartialCut);
        }

        private bool printsHere(CartListItem item)
        {
            if (!this.CategoryNames.Any())
                return true;
            var product = item.ProductId.HasValue ? this.Products.GetItemById(item.ProductId, "ProductCategory") : null;
            return product != null && product.ProductCategory != null && this.CategoryNames.Contains(product.ProductCategory.Name);
        }
    }
}
