/*
 * Prints barcode labels for several stock transactions in one command. For each id in Ids the
 * transaction is loaded through StockTransactionService, and prepareBarcodeSticker renders its
 * Serial as a Code 128 image. BarcodeLabelDocumentGenerator then turns that single label into a
 * document. The ERP configuration's SerialGeneration.PrintBarcode flag chooses between printing
 * directly to the configured printer and publishing a ShowTemplatedDocumentEvent for display.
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
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Foundation;
using ObsaLin.Common.DocumentGeneration;
using Grassland.Enterprise.Applications;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using ZXing;
using ZXing.Common;

namespace GarbeZo.Applications
{

    
    [AutoCommands]
    public class MultiPrintActionVM : ActionsVM<StockTransaction>
    {
        [Dependency]
        public IServiceBase<StockTransaction> StockTransactionService { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IEventAggregator EventManager { get; set; }
        
        public MultiPrintActionVM()
        {

        }
        
        [AutoCommand]
        [GrasslandActionTab("MultiPrintBarcode", GroupName = "View", Icon = "Barcode", Color = "DarkGray")]
        private void MultiPrintBarcode()
        {
            // Each id gets its own document and its own print or publish call, so three selected
            // ids yield three separate jobs. With no ids, nothing happens.
            for (int i = 0; i < Ids.Count; i++)
            {
                var stockTransaction = StockTransactionService.GetItemById(Ids[i]);

                // The printer name is read again on every pass, but it is used only when direct
                // printing is enabled below.
                var printerName = ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.SerialGeneration.PrintSettings.PrinterName);

                var label = prepareBarcodeSticker(stockTransaction.Serial);

                var printData = new List<BarcodeLabelData> { label };

                var documentView = Container.Resolve<BarcodeLabelDocumentGenerator>().PrepareDataForTemplate(printData);
                documentView.DocumentName = "Barcode";
                // The tuple pairs the generated document with a view descriptor and is used only
                // on the display branch.
                var view = new Tuple<DocumentGenerationData, DocumentViewData>(documentView, new DocumentViewData() { DocumentName = "Test" });

                if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.SerialGeneration.PrintBarcode))
                {
                    Container.Resolve<DirectPrintingManager>().PrintingBarCode(documentView, printerName);
                }
                else
                    EventManager.GetEvent<ShowTemplatedDocumentEvent>().Publish(view);
            }

        }



        /// <summary>
        /// Returns true with no checks, unlike canPrintBarcode in the single-item view model, which
        /// requires a model with a non-empty serial.
        /// </summary>
        private bool canMultiPrintBarcode()
        {
            return true;
        }

        public BarcodeLabelData prepareBarcodeSticker(String content)
        {
            var label = new BarcodeLabelData() { Content = content, Date = DateTime.Now };

            // PureBarcode leaves out the human-readable text, so the 400 by 100 pixel image holds
            // bars only.
            var barcodeWriter = new BarcodeWriter { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Height = 100, Width = 400, PureBarcode = true } };

            var pixelData = barcodeWriter.Write(label.Content);

            var bitmap = new System.Drawing.Bitmap(pixelData);
            var newPicture = new System.IO.MemoryStream();
            bitmap.Save(newPicture, System.Drawing.Imaging.ImageFormat.Jpeg);
            newPicture.Position = 0;

            label.Picture = newPicture.ToArray();

            return label;
        }
    }


}
