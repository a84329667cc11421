/*
 * Prints a barcode label for the single stock transaction held in Model and supplies its
 * identifier and display name. PrintBarcode renders Model.Serial as a Code 128 JPEG through
 * prepareBarcodeSticker and wraps it in a one-label document from BarcodeLabelDocumentGenerator.
 * Depending on SerialGeneration.PrintBarcode, it then sends that document to the configured
 * printer or publishes it for on-screen display. canPrintBarcode requires a model with a non-empty
 * serial.
 */
using Grassland.Infrastructure.Event;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using ObsaLin.Common.DocumentGeneration;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using ZXing;
using ZXing.Common;

namespace GarbeZo.Applications
{

    [AutoCommands]
    public class StockTransactionActionVM : ActionVM<StockTransaction>
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IEventAggregator EventManager { get; set; }

        [AutoCommand]
        [GrasslandActionTab("PrintBarcode", GroupName = "View", Icon = "Barcode", Color = "DarkGray")]
        private void PrintBarcode()
        {
            // Guards against running with no selected transaction, so the method returns without
            // printing or publishing.
            if (Model == null)
                return;

            var printerName = ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.SerialGeneration.PrintSettings.PrinterName);

            var label = prepareBarcodeSticker(Model.Serial);

            var printData = new List<BarcodeLabelData> { label };

            var documentView = Container.Resolve<BarcodeLabelDocumentGenerator>().PrepareDataForTemplate(printData);
            documentView.DocumentName = "Barcode";
            var view = new Tuple<DocumentGenerationData, DocumentViewData>(documentView, new DocumentViewData() { DocumentName = "Test" });

            // When PrintBarcode is set, the document goes straight to printerName; otherwise the
            // tuple is published so a listener can show it.
            if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.SerialGeneration.PrintBarcode))
            {
                Container.Resolve<DirectPrintingManager>().PrintingBarCode(documentView, printerName);
            }
            else
                EventManager.GetEvent<ShowTemplatedDocumentEvent>().Publish(view);
        }



        private bool canPrintBarcode()
        {
            // Enabled only for a loaded transaction whose Serial is neither null nor empty, since
            // Serial is the input prepareBarcodeSticker encodes.
            return Model != null && !String.IsNullOrEmpty(Model.Serial);
        }

        public BarcodeLabelData prepareBarcodeSticker(String content)
        {
            var label = new BarcodeLabelData() { Content = content, Date = DateTime.Now };

            var barcodeWriter = new BarcodeWriter { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Height = 100, Width = 400, PureBarcode = true } };

            var pixelData = barcodeWriter.Write(label.Content);

            var bitmap = new System.Drawing.Bitmap(pixelData);
            var newPicture = new System.IO.MemoryStream();
            // The bitmap is stored as JPEG bytes in Picture, with Content and the current time
            // kept alongside.
            bitmap.Save(newPicture, System.Drawing.Imaging.ImageFormat.Jpeg);
            newPicture.Position = 0;

            label.Picture = newPicture.ToArray();

            return label;
        }

        /// <summary>
        /// Identifies items by their Id in text form, so Id 42 gives "42"; Name below yields the
        /// same text for Model.
        /// </summary>
        public override string ItemIdentifier(StockTransaction item)
        {
            return item.Id.ToString();
        }

        public override string Name
        {
            get
            {
                return Model.Id.ToString();
            }
        }

    }


}
