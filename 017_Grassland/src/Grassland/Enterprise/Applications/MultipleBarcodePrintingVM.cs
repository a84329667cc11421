/*
 * Prints barcode labels for one product chosen by navigation. OnNavigatedTo loads the Product
 * through Products using the Id navigation parameter. accept turns that Product into label data
 * with a rendered barcode image and passes it to the label document generator. Depending on the
 * PrintBarcode setting, the document then goes straight to the configured printer or is published
 * for on-screen display. Product must be loaded before accept runs, since the label is built from
 * its fields, and reject closes the view through the navigation service.
 */
using GarbeZo.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.ViewModels;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using Grassland.Applications;
using Grassland.Declarative;
using ZXing;
using ObsaLin.Common.DocumentGeneration;
using ZXing.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using Grassland.Domain;

namespace Grassland.Enterprise.Applications
{
    [AutoCommands]
    public class MultipleBarcodePrintingVM: NotificationObject, INavigationAware
    {
        /// <summary>
        /// These services are filled in by Unity property injection after construction, so they
        /// cannot be used from a constructor.
        /// </summary>
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IEventAggregator EventService { get; set; }
        /// <summary>
        /// Number of copies sent to the printer in direct printing mode; zero or a negative value
        /// prints nothing.
        /// </summary>
        public int Multiple { get; set; }
        public Product Product { get; set; }

        [AutoCommand]
        private void accept()
        {
            var printerName = ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.SerialGeneration.PrintSettings.PrinterName);
            var dto = prepareBarcodeSticker(Product);

            var doc = Container.Resolve<BarcodeLabelDocumentGenerator>().PrepareDataForTemplate(new List<BarcodeLabelData> { dto }, null, null);
            doc.DocumentName = "Barcode";
            var para = new Tuple<DocumentGenerationData, DocumentViewData>(doc,
                new DocumentViewData
                {
                    DocumentName = "Test"
                });

            // When direct printing is on, the same document goes to the printer once per copy,
            // e.g. Multiple 3 calls PrintingBarCode three times; otherwise one event is published
            // and Multiple is ignored.
            if (ConfigurationManager.Set<GarbeZo.Common.ERPConfiguration>().Get(x => x.SerialGeneration.PrintBarcode))
            {
                for (int i = 0; i < Multiple; i++)
                {
                    Container.Resolve<DirectPrintingManager>().PrintingBarCode(doc, printerName);
                }
            }
            else
            {
                EventService.GetEvent<ShowTemplatedDocumentEvent>().Publish(para);
            }
        }

        private BarcodeLabelData prepareBarcodeSticker(Product product)
        {
            //製作字條都放在這
            var barcodedata = new BarcodeLabelData
            {
                Content = product.ItemCode,
                Date = DateTime.Now,
                Name = product.Name,
                Price = product.UnitPrice,
            };

            // CODE_128 at 800 by 200 pixels; PureBarcode renders the bars only, without the
            // encoded text beneath them.
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions
                {
                    Height = 200,
                    Width = 800,
                    PureBarcode = true
                }
            };
            // The bitmap is encoded as JPEG into memory, and those bytes are stored on the label
            // as Picture.
            Bitmap bitmap = writer.Write(barcodedata.Content);
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, ImageFormat.Jpeg);
            ms.Position = 0;
            barcodedata.Picture = ms.ToArray();

            return barcodedata;

        }

        [AutoCommand]
        private void reject()
        {
            NavigationService.RemoveActionView(this);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A null context is ignored, and a missing Id leaves any earlier Product in place,
            // which matters because IsNavigationTarget returning true lets Prism reuse this
            // instance.
            if (navigationContext == null)
                return;

            //get product id value.
            if (navigationContext.Parameters["Id"] != null)
                Product = Products.GetItem(navigationContext.Parameters["Id"].ToString());
        }

    }
}
