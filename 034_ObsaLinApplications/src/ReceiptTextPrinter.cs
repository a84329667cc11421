/*
 * Builds a plain-text receipt for a sales bill and sends it as ESC/POS data to a receipt printer,
 * or to a preview window in debug mode. The constructor reads the width, header and footer from
 * configuration into a `TextPrinter`. `Print` then collects receipt lines on a worker task:
 * header, document info, one block per bill line, totals, an optional tax table, footer and an
 * optional QR code from a plug-in. It then joins the lines, optionally transcodes them, adds the
 * logo, cut and mode commands, and hands the result to `print`. After the task, the cash drawer
 * can be opened through the same raw-printer path.
 */
using Grassland.Enterprise.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using System.ServiceModel;
using ObsaLin.Common;
using Grassland.Enterprise.Domain.DTO;
using Grassland.POSDevice.Common;
using Grassland.Applications;
using Grassland.Enterprise.Applications;


namespace ObsaLin.Applications
{
    /// <summary>
    /// Holds one `TextPrinter` configured at construction. The `[Dependency]` properties are filled
    /// by Unity after the constructor runs, so only `Print` and the drawer methods may use them;
    /// the constructor must use its parameter.
    /// </summary>
    public class ReceiptTextPrinter
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfile { get; set; }
        [Dependency]
        public IGrasslandTaxChargeProcessor TaxChargeProcessor { get; set; }
        public ReceiptTextPrinter(IConfigurationManager configurationManager)
        {
            // The receipt width from configuration sets how wide the `TextPrinter` lays out each
            // line.
            this.textPrinter = new TextPrinter(configurationManager.Set<CRMConfiguration>().Get<Int32>(x => x.Retail.Receipt.Width));
            // Header and footer text is split on either line ending and each piece is trimmed.
            // Blank pieces are kept because of `StringSplitOptions.None`: "Shop\r\n\r\n Main St "
            // gives ["Shop", "", "Main St"]. Empty or null configuration gives an empty list
            // rather than null, so the later header and footer calls always have a list.
            if (!String.IsNullOrEmpty(configurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.Header)))
            {
                this.textPrinter.Header = configurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.Header).Split(new String[] { "\r\n", "\n" }, StringSplitOptions.None).Select(x => x.Trim()).ToList();
            }
            else 
            {
                this.textPrinter.Header = new List<String>();
            }
            if (!String.IsNullOrEmpty(configurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.Footer)))
            {
                this.textPrinter.Footer = configurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.Footer).Split(new String[] { "\r\n", "\n" }, StringSplitOptions.None).Select(x => x.Trim()).ToList();
            }
            else
            {
                this.textPrinter.Footer = new List<String>();
            }
        }
        /// <summary>
        /// Built once per instance, so width, header and footer changes in configuration take
        /// effect only for new instances.
        /// </summary>
        TextPrinter textPrinter;
        /// <summary>
        /// Returns as soon as the work is queued. Building, encoding and printing all happen on a
        /// pool task, and the drawer opens in a continuation, so callers get no completion signal
        /// or exception. `additionalTexts` are inserted after the header, and `printerName`
        /// overrides the configured printer.
        /// </summary>
        public void Print(SalesBill salesBill, Boolean openDrawerAfter = true, List<String> additionalTexts = null, String printerName = null)
        {
            var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                List<string> textsToPrint = new List<string>();
                textsToPrint.AddRange(this.textPrinter.PrintHeader());

                // Blank entries become bare line feeds once the list is joined, giving spacing
                // between sections.
                textsToPrint.Add(String.Empty);

                if (additionalTexts != null)
                {
                    textsToPrint.AddRange(additionalTexts);

                    textsToPrint.Add(String.Empty);
                }

                // The bill's creation date is used when it has been set. An unset
                // `DateTime.MinValue` falls back to the current time, for example for a bill not
                // yet saved.
                var documentDate = DateTime.Now;

                if (salesBill.Audit.CreatedDate != DateTime.MinValue)
                {
                    documentDate = salesBill.Audit.CreatedDate;
                }

                // The document description line is added only when configured. The document info
                // line that follows is always printed.
                if (!String.IsNullOrEmpty(this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.DocumentIdDescription)))
                {
                    textsToPrint.Add(this.textPrinter.Formatter.PrintDocumentDescription(this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.DocumentIdDescription)));
                }

                textsToPrint.Add(this.textPrinter.Formatter.PrintDocumentInfo(documentDate, salesBill.Document.DocumentId));
                textsToPrint.Add(this.textPrinter.PrintLine());

                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.EnableSalesPerson))
                {
                    // A null or zero id both count as no sales person, so the name line is
                    // skipped.
                    if (salesBill.SalesPersonId.HasValue && salesBill.SalesPersonId != 0)
                    {
                        textsToPrint.Add("Sales Person: " + salesBill.SalesPersonName);
                    }
                }

                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.EnableOrderPoint))
                {
                    // The order point appears only when the bill's dynamic properties carry it.
                    // Its label comes from configuration.
                    if (salesBill.Dynamic.ContainsProperty("OrderPointName"))
                    {
                        textsToPrint.Add(this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.OrderPointName) + ": " + salesBill.Dynamic.GetProperty<String>("OrderPointName"));
                        textsToPrint.Add(String.Empty);
                    }
                }

                var includeProductDesc = this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.Receipt.IncludeProductDescription);

              

                // Each bill line looks up its product by id. A line with no product id, or one
                // whose lookup returns null, prints with empty name, code and description.
                salesBill.SalesBillLines.ToList().ForEach(x =>
                {
                    Product product = x.ProductId != null? this.Products.GetItem(x.ProductId.Value.ToString()):null;
                     var productName = product == null ? String.Empty : product.Name;

                     var productCode = product == null ? String.Empty : product.ItemCode;

                     var productDesc = String.Empty;

                    if (includeProductDesc)
                    {
                         productDesc = product == null ? String.Empty : product.Description;
                    }

                    // The quantity passed for display is cast to int, while the line total uses
                    // the full decimal quantity. For example, price 4.00 and quantity 2.5 show
                    // quantity 2 but total 10.00. Price adjustment, tax code and extra description
                    // go to the formatter unchanged.
                    textsToPrint.AddRange(this.textPrinter.Formatter.Print((int)x.Quantity, productName, x.UnitPrice, x.UnitPrice * (decimal)x.Quantity, productCode , x.DescriptionExtra, x.PriceAdjust , x.TaxChargeCode, productDesc));
                });

                textsToPrint.Add(String.Empty);

                // Standard format prints every summary entry as a name and total pair, with a null
                // total shown as 0. Any other format passes the configured separate item and
                // format strings to a separate-summary layout instead.
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<RetailReceiptFormat>(x => x.Retail.Receipt.Format) == RetailReceiptFormat.StandardFormat)
                {
                    textsToPrint.AddRange(this.textPrinter.Formatter.PrintSummary(salesBill.Summary.Select(x => new Tuple<String, Decimal>(x.Name, x.Total.GetValueOrDefault())).ToList()));
                }
                else
                {
                    var separateItem = this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.SeparateItem);
                    var separateFormat = this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.SeparateFormat);

                    textsToPrint.AddRange(this.textPrinter.Formatter.PrintSeparateSummary(salesBill.Summary.Select(x => new Tuple<String, Decimal>(x.Name, x.Total.GetValueOrDefault())).ToList(), separateItem, separateFormat));
                }

                // When tax is not exclusive, the table below derives the untaxed amount from the
                // inclusive amount.
                var ExclusiveTax = this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.ExclusiveTax);

                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.Receipt.ShowTaxableSummary))
                {
                    var headerCode1 = this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.SummaryTable.Header1);
                    var headerCode2 = this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.SummaryTable.Header2);
                    var headerCode3 = this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.SummaryTable.Header3);
                    var taxCodeForSummary = this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.SummaryTable.TaxCodeForSummary);
                    var taxCodeName = this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.SummaryTable.TaxCodeName);
                    
                    // The tax table needs both the code list and the name list. If either is
                    // empty, the table is skipped even when it is enabled.
                    if (!String.IsNullOrEmpty(taxCodeForSummary) && !String.IsNullOrEmpty(taxCodeName))
                    {
                        // Codes and names are paired by position, and `Zip` stops at the shorter
                        // list. For example, "A,B,C" with "Tax A,Tax B" gives two rows, and code C
                        // is dropped.
                        var taxCodes = taxCodeForSummary.Split(new String[] { "," },StringSplitOptions.RemoveEmptyEntries).ToList();

                        var taxCodeNames = taxCodeName.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();

                        var taxCodeList = taxCodes.Zip(taxCodeNames, (x, y) => new { Code = x, Description = y });

                        var tableHeader = new Tuple<String, String, String>(headerCode1, headerCode2, headerCode3);

                        var tableDetail = taxCodeList.Select(x =>
                        {
                            // `SingleOrDefault` expects at most one summary entry per tax code,
                            // and a duplicate throws. A code with no entry prints as zero amount
                            // and zero tax.
                            var taxChargeItem = salesBill.Summary.SingleOrDefault(y => y.TaxCode == x.Code);

                            var amount = taxChargeItem != null ? taxChargeItem.Amount.GetValueOrDefault() : 0.0M;

                            var total = taxChargeItem != null ? taxChargeItem.Total.GetValueOrDefault() : 0.0M;

                            // For inclusive tax, an amount of 106.00 with total 6.00 prints 100.00
                            // as the taxable amount.
                            if (!ExclusiveTax)
                            {
                                amount = amount - total;
                            }

                            return new Tuple<String, Decimal, Decimal>(x.Description, amount, total);

                        }).ToList();

                        textsToPrint.AddRange(this.textPrinter.Formatter.PrintTaxableSummary(tableHeader, tableDetail));
                    }
                }

                textsToPrint.Add(String.Empty);

                textsToPrint.AddRange(this.textPrinter.PrinterFooter());

                var barcodeIndex = -1;

                // The plug-in is loaded from the configured assembly path. The named static method
                // is called with branch, creator, document id, total to two decimals and document
                // date as strings, and its result is encoded as a QR code. Any failure in this
                // block is swallowed, so the receipt simply prints without the code.
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.Receipt.ThirdPartyIntegration.Enable))
                {
                    try
                    {
                        var dllAssembly = System.Reflection.Assembly.LoadFrom(this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.ThirdPartyIntegration.AssemblyName));

                        if (dllAssembly != null)
                        {
                            // The configured TypeFullName is looked up in the loaded plug-in
                            // assembly. If it is not found there, the plug-in is skipped.
                            var dllType = dllAssembly.GetType(this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.ThirdPartyIntegration.TypeFullName));

                            if (dllType != null)
                            {
                                var methodClient = dllType.GetMethod(this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.Receipt.ThirdPartyIntegration.MethodInvoke));

                                if (methodClient != null)
                                {

                                    //string branch, string user,string salesInvoice, string amount, string datetime

                                    var result = methodClient.Invoke(null, new Object[]{
                        salesBill.BranchId.HasValue? salesBill.BranchId.ToString():String.Empty,
                        salesBill.Audit.CreatedBy,
                        salesBill.DocumentId,
                        salesBill.Currency.Total.ToString("F2"),
                        salesBill.Document.Date.ToString("yyyyMMddhhmmss")

                    });

                                    // A 300 by 300 bare QR image is produced and saved as JPEG. It
                                    // is then turned into an ESC/POS image string scaled by the
                                    // configured multiplier, the same scaling used for the logo.
                                    var barcodeWriter = new ZXing.BarcodeWriter() { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions() { Height = 300, Width = 300, PureBarcode = true } };

                                    var barcodeImg = barcodeWriter.Write(result.ToString());

                                    var barcodeMemory = new System.IO.MemoryStream();

                                    barcodeImg.Save(barcodeMemory, System.Drawing.Imaging.ImageFormat.Jpeg);

                                    // The QR image goes into the line list as one entry. Its
                                    // position is kept so the code-page handling below skips it.
                                    var barcodeHex = ESCPOSImage.GetImage(Convert.ToBase64String(barcodeMemory.ToArray()), (double)this.ConfigurationManager.Set<CRMConfiguration>().Get<Int32>(x => x.Retail.Receipt.Multiplier));

                                    // The index is read before `Add`, so it equals the position of
                                    // the image entry in the list.
                                    barcodeIndex = textsToPrint.Count;
                                    textsToPrint.Add(barcodeHex);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // Six trailing blank lines feed the paper past the print head before any cut.
                textsToPrint.Add(String.Empty);
                textsToPrint.Add(String.Empty);
                textsToPrint.Add(String.Empty);
                textsToPrint.Add(String.Empty);
                textsToPrint.Add(String.Empty);
                textsToPrint.Add(String.Empty);

                var texts = String.Empty;

                //Debug Mode
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.ESCPOSPrintingDebugMode))
                {
                    // In debug mode, lines are joined without transcoding so the preview shows
                    // them as built.
                    texts = string.Join(ESCPOSCommands.LineFeed, textsToPrint.Select(x => x).ToArray());
                }
                else if (this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.POSDevice.WithoutChineseCodePageTranslation))
                {
                    texts = string.Join(ESCPOSCommands.LineFeed, textsToPrint);
                }
                else
                {
                    // Each text line is encoded with code page 936 and the bytes are reread as
                    // ISO-8859-1. This maps every byte to one char of the same value, so the raw
                    // bytes pass through the string unchanged. The QR entry is already printer
                    // data and is left untouched.
                    texts = string.Join(ESCPOSCommands.LineFeed, textsToPrint.Select((x, i) => i == barcodeIndex ? x : Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding(936).GetBytes(x))).ToArray());
                }

                // The logo is added after transcoding so its image bytes are not re-encoded.
                // `First` throws if there is no company profile, and a profile without a logo
                // prints nothing.
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.Receipt.ShowLogo))
                {
                    var profile = this.CompanyProfile.GetCollection(null, null).First();

                    if (profile.Logo != null)
                    {
                        var image = ESCPOSImage.GetImage(Convert.ToBase64String(profile.Logo), (double)this.ConfigurationManager.Set<CRMConfiguration>().Get<Int32>(x => x.Retail.Receipt.Multiplier));

                        texts = image + ESCPOSCommands.LineFeed + texts;
                    }
                }

                // The partial cut comes after the trailing blank lines.
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.Receipt.CutPaperAfterPrint))
                {
                    texts = texts + ESCPOSCommands.PartialCut;
                }

                // The mode commands wrap the whole payload, logo and cut included.
                texts = ESCPOSCommands.EnterChineseMode + texts + ESCPOSCommands.ExitChineseMode;

                // An explicit printer name overrides the configured one. Otherwise `print` falls
                // back to configuration and then to a fixed default name.
                if (printerName != null)
                {
                    this.print(texts, printerName);
                }
                else
                {
                    this.print(texts);
                }
            });
            // The continuation has no options, so it runs once the print task ends, whatever its
            // outcome. It then queues the drawer pulse as yet another task.
            task.ContinueWith(x =>
            {
                if (openDrawerAfter)
                {
                    this.OpenDrawer();
                }
            });

        }
        /// <summary>
        /// Returns at once. The drawer command is sent on a pool task, and errors are reported
        /// through `InteractionService` instead of being thrown.
        /// </summary>
        public void OpenDrawer()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                this.openDrawer();
            });
        }

        private void openDrawer()
        {
            try
            {
                // The drawer always uses the configured printer, or the fixed default name when
                // none is configured. It never uses a per-call printer name.
                var printerName = this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.POSDevice.PrinterName);

                if (String.IsNullOrEmpty(printerName)) 
                {
                    printerName = "XP-58";
                }

                // The drawer command is sent through the same raw printer path as receipt text, so
                // the drawer must be wired to that printer.
                RawPrinterHelper.WriteToPrinter(printerName, ESCPOSCommands.CashDrawer);
            }
            catch (EndpointNotFoundException)
            {
                InteractionService.Error("Unable to connect to POS Devices. Please make sure 'Address' is valid.", "Error");
            }
            catch (Exception)
            {
                InteractionService.Error("Unable to connect to POS Devices. Please try again later.", "Error");
            }
        }

        /// <summary>
        /// The configured name, then a fixed default, then `printName` decide the target, with
        /// `printName` winning when it is given. Connection failures are reported to the user
        /// rather than rethrown.
        /// </summary>
        private void print(String texts, String printName = null)
        {
            try
            {
                var printerName = this.ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Retail.POSDevice.PrinterName);

                if (String.IsNullOrEmpty(printerName))
                {
                    printerName = "XP-58";
                }

                if (printName != null)
                {
                    printerName = printName;
                }

                //Debug Mode
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<Boolean>(x => x.Retail.ESCPOSPrintingDebugMode))
                {
                    // The preview window needs its own STA thread and dispatcher, because this
                    // code runs on a worker thread.
                    ThreadStart ts = delegate
                    {
                        ESCPOSPrinterDemo escpos = new ESCPOSPrinterDemo();
                        escpos.SetText(texts,printerName);
                        // When the window closes, shut down the dispatcher
                        escpos.Closed += (sender2, e2) => escpos.Dispatcher.InvokeShutdown();
                        escpos.Show();

                        // Start the dispatcher processing

                        System.Windows.Threading.Dispatcher.Run();
                    };

                    // The preview thread is started and not joined. It keeps running its
                    // dispatcher until the window is closed.
                    Thread t = new Thread(ts);
                    t.SetApartmentState(ApartmentState.STA);
                    t.Start();
                }
                else
                {
                    // Outside debug mode, the fully assembled ESC/POS string is written straight
                    // to the named printer.
                    RawPrinterHelper.WriteToPrinter(printerName, texts);
                }
            }
            catch (EndpointNotFoundException)
            {
                InteractionService.Error("Unable to connect to POS Devices. Please make sure 'Address' is valid.", "Error");
            }
            catch (Exception)
            {
                InteractionService.Error("Unable to connect to POS Devices. Please try again later.", "Error");
            }
        }
    }
}
