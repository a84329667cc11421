/*
 * Builds and sends category slips. One of the Configure overloads sets the printer name, width and
 * category list. Print then asks Slip for the text and writes it raw to the named printer.
 * Configure must run before Slip or Print, since both read CategoryNames, and each line may cost
 * one product lookup to find its category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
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

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public bool Enable { get; set; }

        /// <summary>
        /// Takes the settings of one category printer (x =&gt; x.Retail.Category1Printer...) setting by
        /// setting, as the configuration manager keeps them (with their defaults).
        /// </summary>
        public SlipPrinter Configure(Expression<Func<CRMConfiguration, CategoryPrinterConfiguration>> printer)
        {
            var settings = this.ConfigurationManager.Set<CRMConfiguration>();
            // Appends a setting name to the printer path, so that x => x.Retail.Category1Printer
            // with Width becomes x => x.Retail.Category1Printer.Width, read through the
            // configuration manager.
            T leaf<T>(string name) => settings.Get(Expression.Lambda<Func<CRMConfiguration, T>>(Expression.Property(printer.Body, name), printer.Parameters));
            // Enable is set only by this overload; Slip and Print don't read it.
            this.Enable = leaf<bool>("Enable");
            return this.Configure(new CategoryPrinterConfiguration { PrinterName = leaf<string>("PrinterName"), Width = leaf<int>("Width"), CategoryNames = leaf<string>("CategoryNames") });
        }

        public SlipPrinter Configure(CategoryPrinterConfiguration configuration)
        {
            this.PrinterName = configuration.PrinterName;
            this.Width = configuration.Width;
            // Names are split on commas and trimmed, and blanks are dropped: " Drinks, ,Grill "
            // gives Drinks and Grill; null or empty gives no names, so every line prints.
            this.CategoryNames = (configuration.CategoryNames ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            return this;
        }

        public List<string> Slip(IEnumerable<CartListItem> items, string documentId)
        {
            var helper = new ThermalPrinterHelper(this.Width);
            var lines = items.Where(this.printsHere).Select(x => helper.PrintLeftRight(x.Item + (string.IsNullOrEmpty(x.ItemExtra) ? string.Empty : " " + x.ItemExtra), x.Quantity.ToString())).ToList();
            // A sale with no line for this printer yields an empty slip, and Print then sends
            // nothing.
            if (!lines.Any())
                return lines;
            // The order header goes above the lines, followed by a rule line.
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
            // Lines without a product id, lookups that return no product and products without a
            // category never print here; the category name must match exactly.
            return product != null && product.ProductCategory != null && this.CategoryNames.Contains(product.ProductCategory.Name);
        }
    }
}
