/*
 * Backs the product ribbon's contextual actions with a view model for the current product. One
 * action prints a single barcode sticker: it builds label data with a CODE_128 JPEG image, then
 * either sends it to the configured printer or publishes it for on-screen display, depending on a
 * configuration flag. The other action navigates to a bulk printing view for the same product.
 * Configuration, container and event aggregator are all property-injected and must be set before
 * any action runs.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;

namespace Grassland.Enterprise.Applications
{
    [RibbonContextual("Product", "BlanchedAlmond")]
    public class ProductActionV : ActionV
    {
    }

    [AutoCommands]
    public class ProductActionVM : ActionVM<Product>
    {
        [Dependency]
        public Grassland.Foundation.IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IEventAggregator EventManager { get; set; }

        [GrasslandActionTab("print", GroupName = "View", Icon = "Print", Color = "DarkGray", ActionName = "Sticker")]
        [AutoCommand]
        void print()
        {

            // The printer name is read up front but used only on the direct-print branch.
            string PrinterName = ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.SerialGeneration.PrintSettings.PrinterName);

            Foundation.DocumentGenerationData docGen = Container.Resolve<ObsaLin.Common.DocumentGeneration.BarcodeLabelDocumentGenerator>().PrepareDataForTemplate(new System.Collections.Generic.List<Enterprise.Domain.DTO.BarcodeLabelData>() { prepareBarcodeSticker(Model)});

            docGen.DocumentName = "Barcode";

            // The tuple is built unconditionally yet consumed only when direct printing is off;
            // its view data carries its own document name, separate from docGen's.
            System.Tuple<Foundation.DocumentGenerationData, Foundation.DocumentViewData> arguments = new Tuple<Foundation.DocumentGenerationData, Foundation.DocumentViewData>(docGen, new Foundation.DocumentViewData() { DocumentName = "Test" });

            // The PrintBarcode setting picks the path: true prints immediately on PrinterName,
            // false raises ShowTemplatedDocumentEvent with the tuple.
            if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.SerialGeneration.PrintBarcode))
            {
                Container.Resolve<DirectPrintingManager>().PrintingBarCode(docGen, PrinterName);
            }
            else
                EventManager.GetEvent<ShowTemplatedDocumentEvent>().Publish(arguments);
        }

        private Enterprise.Domain.DTO.BarcodeLabelData prepareBarcodeSticker(Product product)
        {
            Grassland.Enterprise.Domain.DTO.BarcodeLabelData BarcodeData = new Enterprise.Domain.DTO.BarcodeLabelData()
            {
                Content = string.IsNullOrEmpty(product.Barcode) ? product.ItemCode : product.Barcode,
                Date = DateTime.Now,
                Name = product.Name,
                Price = product.UnitPrice,
            };

            // An 800x200 pure barcode (no human-readable text under the bars) in CODE_128.
            var writer = new ZXing.BarcodeWriter
            {
                Format = ZXing.BarcodeFormat.CODE_128,
                Options = new ZXing.Common.EncodingOptions
                {
                    Height = 200,
                    Width = 800,
                    PureBarcode = true,
                }
            };

            var barcode = writer.Write(BarcodeData.Content);

            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            barcode.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

            ms.Position = 0;
            // Picture holds the JPEG bytes of the rendered barcode for the label template.
            BarcodeData.Picture = ms.ToArray();

            return BarcodeData;

        }


        [GrasslandActionTab("printMultiple", GroupName = "View", Icon = "Print", Color = "DarkGray", ActionName = "Bulk Sticker")]
        [AutoCommand]
        void printMultiple()
        {
            Microsoft.Practices.Prism.UriQuery query = new Microsoft.Practices.Prism.UriQuery();
            // The bulk view receives the product id under the key "Id".
            query.Add("Id", Model.Id.ToString());
            NavigationService.RequestWork(typeof(MultipleBarcodePrintingV), query);
        }
    }
}
